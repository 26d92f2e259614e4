// Stand-in for UnityEngine.Events: delegates and UnityEvent with runtime listeners and the persistent
// calls that a prefab holds (a target object and a method name), which Instantiate points into the copy.
using System;
using System.Collections.Generic;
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
        public string methodName;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();

        public int GetPersistentEventCount() { return persistentCalls.Count; }
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }
        protected void AddDelegate(Delegate d) { (listeners ?? (listeners = new List<Delegate>())).Add(d); }
        protected void RemoveDelegate(Delegate d) { listeners?.Remove(d); }

        protected void InvokeAll(object[] args)
        {
            foreach (PersistentCall call in persistentCalls.ToList())
            {
                if (!call.target) continue;
                MethodInfo m = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == call.methodName && x.GetParameters().Length <= 1);
                if (m == null) continue;
                // The method is found by name alone, as the first instance method with at most one
                // parameter. Its argument is the stored one if that is set, else the event's first
                // argument. Unity instead records each call's method signature and argument mode.
                object[] a = m.GetParameters().Length == 0 ? null : new[] { call.argument ?? (args.Length > 0 ? args[0] : null) };
                m.Invoke(call.target, a);
            }
            foreach (Delegate d in (listeners ?? new List<Delegate>()).ToList()) d.DynamicInvoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }
}
