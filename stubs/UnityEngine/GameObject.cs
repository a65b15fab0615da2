// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour (with coroutines and invokes).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal readonly bool _inScene = !Host.loadingTemplate;
        internal bool _activeSelf = true;

        /// <summary>
        /// This is a plain field, so any string is kept, while Unity's tag setter throws for a tag
        /// that is not defined.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept here, while Unity rejects layers outside the range 0 to 31.
        /// </summary>
        public int layer;
        public Transform transform { get; internal set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform { _go = this };
            _components.Add(transform);
            if (_inScene) { Host.objects.Add(this); Host.components.Add(transform); }
            foreach (var t in components) AddComponent(t);
        }

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (value == _activeSelf) return;
            var was = activeInHierarchy;
            _activeSelf = value;
            Host.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c._go = this;
            Host.FillDefaults(c, 0);
            if (c is Transform t) transform.ReplaceWith(t); else _components.Add(c);
            if (_inScene) { Host.components.Add(c); if (activeInHierarchy) Host.Wake(c); }
            return c;
        }

        public T GetComponent<T>() { foreach (var c in _components) if (c is T t && !c._destroyed) return t; return default(T); }
        public Component GetComponent(Type type) { foreach (var c in _components) if (type.IsInstanceOfType(c) && !c._destroyed) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in _components) if (c is T t && !c._destroyed) l.Add(t); return l.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { var a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(l, includeInactive);
            return l.ToArray();
        }
        void Collect<T>(List<T> l, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            l.AddRange(GetComponents<T>());
            foreach (var child in transform._children.ToArray()) child.gameObject.Collect(l, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t._parent)
                if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            var found = false;
            foreach (var c in _components.ToArray())
                if (c is MonoBehaviour && !c._destroyed) found |= Host.Send(c, methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (var go in Host.objects.ToArray())
                if (!go._destroyed && go.activeInHierarchy && (go.name == name || name.Contains("/") && go.transform.PathEndsWith(name))) return go;
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            foreach (var go in Host.objects.ToArray()) if (!go._destroyed && go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject _go;
        internal bool _awoken;

        public GameObject gameObject => _go;
        public Transform transform => _go.transform;
        public string tag { get { return _go.tag; } set { _go.tag = value; } }
        public override string name { get { return _go.name; } set { _go.name = value; } }
        public T GetComponent<T>() { return _go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _go.GetComponent(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return _go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _go.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return _go.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { _go.SendMessage(methodName, value); }
        internal virtual void OnEnabled() { }
        internal virtual void OnDisabled() { }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool _enabledCalled;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (value == m_Enabled) return;
                m_Enabled = value;
                if (_go != null && _go._inScene && _awoken && _go.activeInHierarchy)
                { if (value) Host.Enable(this); else Host.Disable(this); }
            }
        }
        public bool isActiveAndEnabled => _enabledCalled;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Host.coroutines.Add(c);
            Host.Step(c);
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, time = Time.time + time, repeat = repeatRate }); }
        public void CancelInvoke() { Host.invokes.RemoveAll(i => i.owner == (object)this); }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal float resumeTime;
        internal int resumeFrame;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
