// Stand-in for Unity's Input (mouse only; the host sets it through Host.MouseDown/MouseMove/MouseUp).
namespace UnityEngine
{
    public static class Input
    {
        static bool _down, _up;

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButtonDown(int button) => _down;
        public static bool GetMouseButtonUp(int button) => _up;

        internal static void Set(Vector2 position, bool? held)
        {
            mousePosition = position;
            if (held == null) return;
            if (held.Value) _down = true; else _up = true;
        }

        // Called by the frame loop at the end of each frame.
        internal static void EndFrame() { _down = _up = false; }

        // Called by Host.Reset.
        internal static void Reset() { _down = _up = false; mousePosition = Vector3.zero; }
    }
}
