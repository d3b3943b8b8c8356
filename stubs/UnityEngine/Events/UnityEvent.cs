// Stand-in for the Unity engine's UnityEngine.Events package (UnityEvent), written from the game's calls: the
// listeners set in the inspector run first, then those added at runtime, in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private PersistentCallGroup m_PersistentCalls = new PersistentCallGroup();

        [NonSerialized] private List<Delegate> runtimeCalls = new List<Delegate>();

        public int GetPersistentEventCount()
        {
            return PersistentCalls.Count;
        }

        public Object GetPersistentTarget(int index)
        {
            return PersistentCalls[index].target;
        }

        public string GetPersistentMethodName(int index)
        {
            return PersistentCalls[index].methodName;
        }

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            PersistentCalls[index].m_CallState = state;
        }

        public void RemoveAllListeners()
        {
            RuntimeCalls.Clear();
        }

        List<PersistentCall> PersistentCalls
        {
            get
            {
                if (m_PersistentCalls == null)
                {
                    m_PersistentCalls = new PersistentCallGroup();
                }
                if (m_PersistentCalls.m_Calls == null)
                {
                    m_PersistentCalls.m_Calls = new List<PersistentCall>();
                }
                return m_PersistentCalls.m_Calls;
            }
        }

        List<Delegate> RuntimeCalls
        {
            get
            {
                if (runtimeCalls == null)
                {
                    runtimeCalls = new List<Delegate>();
                }
                return runtimeCalls;
            }
        }

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                RuntimeCalls.Add(call);
            }
        }

        protected void RemoveCall(Delegate call)
        {
            if (call != null)
            {
                RuntimeCalls.RemoveAll(d => d.Equals(call));
            }
        }

        protected void InvokeCalls(object[] arguments, Action<Delegate> runtimeInvoke)
        {
            foreach (PersistentCall call in PersistentCalls.ToArray())
            {
                call.Invoke(arguments);
            }
            foreach (Delegate call in RuntimeCalls.ToArray())
            {
                runtimeInvoke(call);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            InvokeCalls(new object[0], d => ((UnityAction)d)());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokeCalls(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokeCalls(new object[] { arg0, arg1 }, d => ((UnityAction<T0, T1>)d)(arg0, arg1));
        }
    }
}
