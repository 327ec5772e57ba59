// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent, UnityEvent<T0> and UnityAction with real listeners.
// A listener added while the host builds a scene or a prefab is scene data: persistent, as one wired in Unity's
// inspector (a clone keeps it, RemoveAllListeners leaves it); one added at run time is not.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Persistent = new List<Delegate>();
        readonly List<Delegate> m_Listeners = new List<Delegate>();

        protected void AddDelegate(Delegate d)
        {
            if (d != null)
            {
                (Engine.s_Suspended > 0 ? m_Persistent : m_Listeners).Add(d);
            }
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        // The persistent listeners first, then the run-time ones, as Unity calls them.
        protected Delegate[] Calls()
        {
            List<Delegate> calls = new List<Delegate>(m_Persistent);
            calls.AddRange(m_Listeners);
            return calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }

        public void Invoke()
        {
            foreach (Delegate d in Calls())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Calls())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
