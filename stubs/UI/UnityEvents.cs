// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent / UnityEvent<T0>, which run the calls
// the inspector wired (persistent calls: a target object and its method's name, given by a scene or prefab
// description and copied with the object), then the listeners added at run time, in order. A call that throws is
// logged (Debug.LogException) and the rest run on.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;      // a component, or a GameObject whose component has the method
        public string methodName;  // public, with no parameter or with the event's argument
        public string stringArgument;  // when set, the method takes this string instead (the inspector's String mode)
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();
        [SerializeField, Newtonsoft.Json.JsonProperty] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();  // a prefab description sets it

        public void RemoveAllListeners() => listeners.Clear();

        internal void Run(object[] args, Action<Delegate> call)
        {
            foreach (var p in m_PersistentCalls)
            {
                if (p.target == null) continue;
                var callArgs = p.stringArgument != null ? new object[] { p.stringArgument } : args;
                var targets = p.target is GameObject go ? (Object[])go.GetComponents<Component>() : new[] { p.target };
                foreach (var t in targets)
                {
                    var method = t.GetType().GetMethod(p.methodName, Array.ConvertAll(callArgs, a => a?.GetType() ?? typeof(object))) ?? t.GetType().GetMethod(p.methodName, Type.EmptyTypes);
                    if (method == null) continue;
                    try { method.Invoke(t, method.GetParameters().Length == 0 ? null : callArgs); }
                    catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    break;
                }
            }
            foreach (var l in listeners.ToArray())
            {
                try { call(l); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => Run(Array.Empty<object>(), l => ((UnityAction)l)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) => Run(new object[] { arg0 }, l => ((UnityAction<T0>)l)(arg0));
    }
}
