// Stand-in for UnityEngine.Events: UnityEvent and UnityAction, with the listeners added in code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();
        /// <summary>For Instantiate: a copy whose listeners (the Inspector's, here the scene table's) call the clone's objects.</summary>
        internal UnityEventBase CopyWith(Func<Delegate, Delegate> rebind)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var l in listeners) copy.listeners.Add(rebind(l));
            return copy;
        }
        protected void Raise(params object[] args)
        {
            foreach (var l in listeners.ToArray())
            {
                try { l.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        /// <summary>
        /// List.Remove drops only the first equal delegate, so a listener added twice still runs
        /// once after one RemoveListener, whereas Unity removes every matching runtime listener.
        /// </summary>
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() => Raise();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) => Raise(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => Raise(arg0, arg1);
    }
}
