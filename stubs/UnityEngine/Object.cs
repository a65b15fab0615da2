// Stand-in for Unity's UnityEngine.Object, ScriptableObject, the plain asset types, audio and the script attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object base class with an id taken from a counter and a destroyed flag that
    /// makes a destroyed object compare equal to null and convert to false. Instantiate and Destroy
    /// are passed on to Host, and the asset, attribute and audio classes below mainly hold data.
    /// </summary>
    public class Object
    {
        static int _nextId;
        readonly int _id = ++_nextId;
        string _name = "";
        internal bool _destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }
        public int GetInstanceID() { return _id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return _id; }
        public override bool Equals(object o) { return o is Object x ? this == x : o == null && _destroyed; }

        static bool IsNull(Object o) { return (object)o == null || o._destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original, null, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Host.Clone(original, parent, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Host.Clone(original, null, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Host.Clone(original, parent, position, rotation); }

        public static void Destroy(Object obj) { Host.DestroyLater(obj); }
        public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }
        /// <summary>
        /// Empty in this stub, so the target is not marked in any way, whereas Unity keeps the
        /// target alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object { var all = FindObjectsOfType<T>(); return all.Length > 0 ? all[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in Host.objects.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                if (go is T g) list.Add(g);
                foreach (var c in go._components) if (c is T t && !c._destroyed) list.Add(t);
            }
            return list.ToArray();
        }
    }

    public class ScriptableObject : Object { }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class RuntimeAnimatorController : Object
    {
        public string entry;
        public Dictionary<string, string> triggers = new Dictionary<string, string>();
    }

    public class Font : Object { }
    public class Texture : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        public Material() { }
        public Material(Material source) { name = source.name; foreach (var p in source._props) _props[p.Key] = p.Value; }
        /// <summary>
        /// Always true in this stub, whereas Unity returns true only when the material's shader
        /// defines the property.
        /// </summary>
        public bool HasProperty(string name) { return true; }
        public void SetColor(string name, Color value) { _props[name] = value; }
        public void SetTexture(string name, Texture value) { _props[name] = value; }
        public Texture GetTexture(string name) { return _props.TryGetValue(name, out var v) ? (Texture)v : null; }
    }

    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        List<int[]> _triangles = new List<int[]> { new int[0] };
        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }
        public int subMeshCount { get { return _triangles.Count; } set { while (_triangles.Count < value) _triangles.Add(new int[0]); } }
        public int[] GetTriangles(int submesh) { return (int[])_triangles[submesh].Clone(); }
        public void SetTriangles(int[] triangles, int submesh) { _triangles[submesh] = (int[])triangles.Clone(); }
        public Bounds bounds
        {
            get
            {
                if (_vertices.Length == 0) return new Bounds();
                var b = new Bounds(_vertices[0], Vector3.zero);
                foreach (var v in _vertices) b.Encapsulate(v);
                return b;
            }
        }
        internal Mesh Copy() { var m = (Mesh)MemberwiseClone(); m._triangles = new List<int[]>(_triangles); return m; }
    }

    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    // Audio: nothing is heard; plays are counted.
    public class AudioSource : Behaviour
    {
        public int playCount { get; private set; }
        public void Play() { playCount++; }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }
}
