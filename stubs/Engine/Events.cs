// Stand-in for the engine's UnityEvents (UnityEngine.Events): listeners added at run time and the
// persistent ones that a scene's inspector wires, which a copy points at the copied objects.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>A listener without arguments.</summary>
    public delegate void UnityAction();

    /// <summary>A listener with one argument.</summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener with two arguments.</summary>
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Base of the events: run-time listeners and persistent calls.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        internal List<Delegate> runtime = new List<Delegate>();

        internal List<(Object target, MethodInfo method)> persistent = new List<(Object, MethodInfo)>();

        /// <summary>Wires a persistent call, as the inspector does: the target's public method of that name.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            var m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) throw new ArgumentException($"{target.GetType().Name} has no method {methodName}");
            persistent.Add((target, m));
        }

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var (target, method) in persistent)
            {
                copy.persistent.Add((map.TryGetValue(target, out var mapped) ? mapped : target, method));
            }
            return copy;
        }

        protected void InvokeAll(object[] args)
        {
            foreach (var (target, method) in persistent.ToArray())
            {
                if (target == null) continue;
                var ps = method.GetParameters();
                var callArgs = ps.Length == args.Length ? args : ps.Length == 0 ? null : args[..ps.Length];
                try
                {
                    method.Invoke(target, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
            foreach (var d in runtime.ToArray())
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }
    }

    /// <summary>An event without arguments.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => runtime.Add(call);

        public void RemoveListener(UnityAction call) => runtime.Remove(call);

        public void Invoke() => InvokeAll(Array.Empty<object>());
    }

    /// <summary>An event with one argument.</summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => runtime.Add(call);

        public void RemoveListener(UnityAction<T0> call) => runtime.Remove(call);

        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 });
    }

    /// <summary>An event with two arguments.</summary>
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => runtime.Add(call);

        public void RemoveListener(UnityAction<T0, T1> call) => runtime.Remove(call);

        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(new object[] { arg0, arg1 });
    }
}
