// Stand-in of the Unity engine: UnityEvent and its listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_listeners = new List<Delegate>();
        public void RemoveAllListeners() { m_listeners.Clear(); }
        protected void Raise(params object[] args)
        {
            foreach (Delegate d in m_listeners.ToArray())
            {
                // A listener's exception is logged and the remaining listeners still run, while
                // Unity's UnityEvent lets it propagate out of Invoke.
                try { d.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_listeners.Remove(call); }
        public void Invoke() { Raise(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_listeners.Remove(call); }
        public void Invoke(T0 arg0) { Raise(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { m_listeners.Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { Raise(arg0, arg1); }
    }
}
