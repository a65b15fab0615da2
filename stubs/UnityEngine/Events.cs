// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction, persistent calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> _calls = new List<Delegate>();

        List<Delegate> Calls => _calls ?? (_calls = new List<Delegate>());

        protected void Add(Delegate d) { Calls.Add(d); }
        protected void Remove(Delegate d) { Calls.RemoveAll(c => c.Equals(d)); }
        public void RemoveAllListeners() { Calls.Clear(); }

        // Persistent calls first, then a snapshot of the runtime listeners; listeners of destroyed objects are skipped.
        protected IEnumerable<Delegate> Prepare(params object[] args)
        {
            foreach (var c in m_PersistentCalls?.ToArray() ?? new PersistentCall[0])
                Call(c, args);
            foreach (var d in Calls.ToArray())
                if (!(d.Target is Object o) || o != null)
                    yield return d;
        }

        static void Call(PersistentCall c, object[] args)
        {
            if (c.target == null) return;
            var targets = new List<object> { c.target };
            if (c.target is GameObject g) targets.AddRange(g.GetComponents<Component>());
            foreach (var t in targets)
                foreach (var m in t.GetType().GetMethods().Where(m => m.Name == c.method))
                {
                    var ps = m.GetParameters();
                    object[] a = null;
                    // Unity's persistent call names one target type and a typed argument; this
                    // stub tries the target and, for a GameObject, each of its components, and
                    // converts the string argument for any method of that name.
                    if (!string.IsNullOrEmpty(c.argument))
                    { if (ps.Length == 1) a = new[] { Convert.ChangeType(c.argument, ps[0].ParameterType, CultureInfo.InvariantCulture) }; }
                    else if (ps.Length == 0) a = new object[0];
                    else if (ps.Length == args.Length && ps.Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(b => b)) a = args;
                    if (a == null) continue;
                    m.Invoke(t, BindingFlags.DoNotWrapExceptions, null, a, null);
                    return;
                }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (UnityAction d in Prepare()) d(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in Prepare(arg0)) d(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        /// <summary>
        /// Unlike Unity's class, this two-argument event has no RemoveListener.
        /// </summary>
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> d in Prepare(arg0, arg1)) d(arg0, arg1); }
    }
}
