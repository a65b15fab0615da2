// Stand-in for the Unity player loop: the host's side (scene registry, messages, frames, cloning).
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Object> _pendingDestroys = new List<Object>();
        internal static bool loadingTemplate;

        public static float frameDeltaTime = 1 / 60f;

        internal class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }

        public static void Reset(string persistentDataPath = null)
        {
            foreach (var go in objects.ToArray()) if (go.transform._parent == null) DestroyNow(go);
            objects.Clear(); components.Clear(); coroutines.Clear(); invokes.Clear(); _pendingDestroys.Clear();
            Time.time = Time.deltaTime = 0; Time.frameCount = 0;
            Physics.autoSimulation = true;
            Physics.Clear();
            Application.Reset(persistentDataPath ?? Application.defaultDataPath);
            Debug.logged.Clear();
            PlayerPrefs.Load();
            Input.Reset();
        }

        public static void Quit() { Application.RaiseQuitting(); PlayerPrefs.Save(); }

        public static void Pause(bool paused) { foreach (var c in Live<MonoBehaviour>()) if (c.gameObject.activeInHierarchy) Send(c, "OnApplicationPause", paused); }

        public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds / frameDeltaTime - 1e-3f)); }
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

        static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = frameDeltaTime;
            Time.time += frameDeltaTime;
            Starts();
            // FixedUpdate and the physics step run exactly once per frame with the frame's delta
            // here, whereas Unity runs them zero or more times per frame at the fixed timestep.
            Pass("FixedUpdate");
            if (Physics.autoSimulation) Physics.Step(frameDeltaTime);
            Starts();
            Pass("Update");
            foreach (var i in invokes.ToArray())
            {
                if (i.time > Time.time + 1e-4f || !invokes.Contains(i)) continue;
                if (i.owner._destroyed) { invokes.Remove(i); continue; }
                i.time += Math.Max(i.repeat, 1e-4f);
                Send(i.owner, i.method);
            }
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.resumeFrame > Time.frameCount) continue;
                if (c.wait is WaitForSeconds && c.resumeTime > Time.time + 1e-4f || c.wait is Coroutine k && !k.done) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
            Pass("LateUpdate");
            foreach (var a in Live<Animator>()) a.Deliver();
            foreach (var d in _pendingDestroys.ToArray()) { _pendingDestroys.Remove(d); DestroyNow(d); }
            Input.EndFrame();
        }

        internal static T[] Live<T>() where T : Component { return components.OfType<T>().Where(c => !c._destroyed).ToArray(); }

        static void Starts()
        {
            foreach (var b in Live<MonoBehaviour>())
                if (!b._started && b._enabledCalled && !b._destroyed) { b._started = true; Send(b, "Start"); }
        }

        static void Pass(string message)
        {
            foreach (var b in Live<MonoBehaviour>())
                if (b._started && b._enabledCalled && !b._destroyed) Send(b, message);
        }

        // Messages: found by name on the type or its bases, any visibility.
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static MethodInfo FindMethod(Type type, string name)
        {
            if (!_methods.TryGetValue(type, out var d)) _methods[type] = d = new Dictionary<string, MethodInfo>();
            if (d.TryGetValue(name, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            return d[name] = m;
        }

        internal static bool Send(Component c, string message, object arg = null)
        {
            var m = FindMethod(c.GetType(), message);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        // Lifecycle
        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (!go._inScene || go._destroyed) return;
            var now = go.activeInHierarchy;
            if (now && !was) Activate(go);
            else if (!now && was) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c._destroyed) Wake(c);
            }
            foreach (var child in go.transform._children.ToArray())
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Wake(Component c)
        {
            if (!c._awoken) { c._awoken = true; if (c is MonoBehaviour) Send(c, "Awake"); }
            if (c is Behaviour b && b.enabled && !b._enabledCalled && !c._destroyed && c.gameObject.activeInHierarchy) Enable(b);
            else if (!(c is Behaviour)) c.OnEnabled();
        }

        internal static void Enable(Behaviour b) { b._enabledCalled = true; if (b is MonoBehaviour) Send(b, "OnEnable"); b.OnEnabled(); }
        internal static void Disable(Behaviour b) { b._enabledCalled = false; if (b is MonoBehaviour) Send(b, "OnDisable"); b.OnDisabled(); }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is Behaviour b && b._enabledCalled) Disable(b);
                else if (!(c is Behaviour)) c.OnDisabled();
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (var child in go.transform._children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void StopCoroutines(MonoBehaviour mb) { foreach (var c in coroutines) if (c.owner == (object)mb) c.done = true; }

        // Coroutines: run to the next yield; a yielded IEnumerator runs nested, to its end first.
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count > 0) continue;
                    c.done = true;
                    foreach (var waiter in coroutines.ToArray()) if (!waiter.done && waiter.wait == (object)c) Step(waiter);
                    return;
                }
                if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = top.Current;
                // A yielded WaitForFixedUpdate, WaitForEndOfFrame or other plain value only waits
                // for the next frame's coroutine pass here, whereas Unity resumes
                // WaitForFixedUpdate after the fixed step and WaitForEndOfFrame at the end of the
                // frame.
                c.resumeFrame = Time.frameCount + 1;
                if (c.wait is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
                return;
            }
        }

        // Destroy
        internal static void DestroyLater(Object obj)
        {
            if ((object)obj != null && !obj._destroyed) _pendingDestroys.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj._destroyed) return;
            // A Transform passed on its own falls through every branch and is silently left alone
            // here, while Unity logs an error for it.
            if (obj is GameObject go)
            {
                if (go._inScene && go.activeInHierarchy) Deactivate(go);
                if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                go.transform._parent = null;
                DestroyTree(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b && b._enabledCalled) Disable(b);
                else if (!(c is Behaviour) && c.gameObject.activeInHierarchy) c.OnDisabled();
                if (c is MonoBehaviour mb) StopCoroutines(mb);
                if (c._awoken && c is MonoBehaviour) Send(c, "OnDestroy");
                c._destroyed = true;
                c.gameObject._components.Remove(c);
                components.Remove(c);
            }
            else if (!(obj is Component)) obj._destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform._children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go._components.ToArray())
            {
                if (c._awoken && c is MonoBehaviour mb) { StopCoroutines(mb); Send(c, "OnDestroy"); }
                c._destroyed = true;
                components.Remove(c);
            }
            go._destroyed = true;
            objects.Remove(go);
        }

        // Instantiate (of a GameObject or a component): each component made anew, serialized fields deep-copied, references into the copy remapped.
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component comp) return Clone(comp.gameObject, parent, position, rotation) is GameObject g ? g._components[comp.gameObject._components.IndexOf(comp)] : null;
            var map = new Dictionary<Object, Object>();
            var src = (GameObject)original;
            var saved = loadingTemplate;
            loadingTemplate = false;
            var clone = CloneTree(src, map);
            loadingTemplate = saved;
            foreach (var pair in map) if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            var t = clone.transform;
            clone.name = src.name + "(Clone)";
            if (parent != null) { t._parent = parent; parent._children.Add(t); }
            else { t.position = src.transform.position; t.rotation = src.transform.rotation; }
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            foreach (var o in map.Values)
            {
                if (o is GameObject g) objects.Add(g);
                else components.Add((Component)o);
            }
            if (clone.activeInHierarchy) Activate(clone);
            return clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            objects.Remove(go); components.Remove(go.transform);
            go._activeSelf = src._activeSelf;
            map[src] = go;
            foreach (var c in src._components)
            {
                Component n;
                if (c is Transform st)
                {
                    n = go.transform;
                    if (c.GetType() != typeof(Transform)) { n = (Component)Activator.CreateInstance(c.GetType(), true); n._go = go; go.transform.ReplaceWith((Transform)n); }
                    ((Transform)n)._lp = st._lp; ((Transform)n)._lr = st._lr; ((Transform)n)._ls = st._ls;
                }
                else { n = (Component)Activator.CreateInstance(c.GetType(), true); n._go = go; go._components.Add(n); }
                map[c] = n;
            }
            foreach (var child in src.transform._children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform._parent = go.transform;
                go.transform._children.Add(cc.transform);
            }
            return go;
        }

        // Unity's serialization rules: public or [SerializeField], not [NonSerialized], of a serializable type.
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (_fields.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((fi.IsPublic || fi.IsDefined(typeof(SerializeField), false)) && !fi.IsNotSerialized && !fi.IsInitOnly && IsSerializable(fi.FieldType, true))
                        list.Add(fi);
            return _fields[type] = list.ToArray();
        }

        internal static bool IsSerializable(Type t, bool allowList)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (allowList && t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (allowList && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], false);
            return IsCustom(t);
        }

        internal static bool IsCustom(Type t)
        {
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsPrimitive && !typeof(Delegate).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System") && !typeof(Object).IsAssignableFrom(t);
        }

        internal static void FillDefaults(object obj, int depth)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                var t = f.FieldType;
                var v = f.GetValue(obj);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsClass && (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || IsCustom(t))) v = Activator.CreateInstance(t, true);
                    else continue;
                    f.SetValue(obj, v);
                }
                if (IsCustom(t) && t.IsClass) FillDefaults(v, depth + 1);
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map), i);
                return r;
            }
            if (v is IList l)
            {
                var r = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) r.Add(CopyValue(e, map));
                return r;
            }
            var n = v.GetType().IsValueType ? v : Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, n, map);
            return n;
        }
    }
}
