// Stand-in for Unity's Camera, renderers, MeshFilter, ParticleSystem and Animator (nothing is drawn).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f, farClipPlane = 1000;

        public static Camera main => allCameras.FirstOrDefault(c => c.tag == "MainCamera");
        public static Camera[] allCameras => Host.Live<Camera>().Where(c => c.isActiveAndEnabled).ToArray();
        public float aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var t = transform;
            float nx = pos.x / Screen.width * 2 - 1, ny = pos.y / Screen.height * 2 - 1;
            var origin = t.position + t.right * (nx * orthographicSize * aspect) + t.up * (ny * orthographicSize) + t.forward * nearClipPlane;
            return new Ray(origin, t.forward);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var t = transform;
            var d = p - t.position;
            float x = Vector3.Dot(d, t.right) / (orthographicSize * aspect), y = Vector3.Dot(d, t.up) / orthographicSize;
            return new Vector3((x + 1) / 2 * Screen.width, (y + 1) / 2 * Screen.height, Vector3.Dot(d, t.forward));
        }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); } }
        // The first access makes an own copy of the shared material, as Unity does.
        bool _instanced;
        public Material material
        {
            get
            {
                if (!_instanced && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); _instanced = true; }
                if (sharedMaterial == null) { sharedMaterial = new Material(); _instanced = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; _instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public List<Vector3> positions = new List<Vector3>();
        public int positionCount
        {
            get { return positions.Count; }
            set { while (positions.Count < value) positions.Add(Vector3.zero); if (positions.Count > value) positions.RemoveRange(value, positions.Count - value); }
        }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        bool _instanced;
        public Mesh mesh
        {
            get
            {
                if (!_instanced) { sharedMesh = sharedMesh != null ? sharedMesh.Copy() : new Mesh(); _instanced = true; }
                return sharedMesh;
            }
            set { sharedMesh = value; _instanced = true; }
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] Color m_StartColor = Color.white;
        public MainModule main => new MainModule { _ps = this };

        public struct MainModule
        {
            internal ParticleSystem _ps;
            public MinMaxGradient startColor { get { return new MinMaxGradient(_ps.m_StartColor); } set { _ps.m_StartColor = value.color; } }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
        }
    }

    // Records the triggers set; the controller asset names the message each animation sends when it ends.
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController controller;
        public readonly List<string> triggers = new List<string>();
        readonly List<KeyValuePair<string, int>> _pending = new List<KeyValuePair<string, int>>();

        public void SetTrigger(string name) { triggers.Add(name); Schedule(name); }
        public void SetBool(string name, bool value) { }
        public void Play(string stateName, int layer, float normalizedTime) { Schedule(stateName); }

        void Schedule(string key)
        {
            if (controller != null && controller.triggers.TryGetValue(key, out var message) && isActiveAndEnabled)
                _pending.Add(new KeyValuePair<string, int>(message, Time.frameCount + 1));
        }

        internal override void OnEnabled()
        {
            if (controller != null && !string.IsNullOrEmpty(controller.entry)) _pending.Add(new KeyValuePair<string, int>(controller.entry, Time.frameCount + 1));
        }
        internal override void OnDisabled() { _pending.Clear(); }

        internal void Deliver()
        {
            foreach (var p in _pending.ToArray())
            {
                if (p.Value > Time.frameCount || !_pending.Remove(p) || !isActiveAndEnabled) continue;
                gameObject.SendMessage(p.Key, null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
