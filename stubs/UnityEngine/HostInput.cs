// Stand-in for the host's input side of the Unity player: mouse presses and pointer events sent to objects.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Host
    {
        // The mouse: Input reports the press/release during the next frame; the EventSystem turns it into pointer events.
        public static void MouseDown(Vector2 screenPos) { Input.Set(screenPos, true); }
        public static void MouseMove(Vector2 screenPos) { Input.Set(screenPos, null); }
        public static void MouseUp(Vector2 screenPos) { Input.Set(screenPos, false); }

        public static Vector2 ScreenPoint(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        // Pointer down, up and click on the target at once, as the input module sends them for a tap on it.
        public static void Click(GameObject target)
        {
            var e = Pointer(target, Vector2.zero);
            EventSystem.Press(e, target);
            EventSystem.Release(e, target);
        }

        // A press on the target at `from`, a drag to `to` (begin drag, drag) and the release there (end drag).
        public static void Swipe(GameObject target, Vector2 from, Vector2 to)
        {
            var e = Pointer(target, from);
            EventSystem.Press(e, target);
            e.delta = to - from;
            e.position = to;
            EventSystem.Drag(e, EventSystem.current != null ? EventSystem.current.pixelDragThreshold : 10);
            EventSystem.Release(e, target);
        }

        static PointerEventData Pointer(GameObject target, Vector2 position) => new PointerEventData(EventSystem.current)
        { position = position, pointerCurrentRaycast = new RaycastResult { gameObject = target } };
    }
}
