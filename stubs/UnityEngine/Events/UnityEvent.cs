// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>): runtime listeners only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // The inspector's entries of a scene or prefab file: a method by name on the target's components.
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void InvokePersistent(object arg)
        {
            if (m_PersistentCalls == null)
                return;
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                GameObject target = call.m_Target as GameObject;
                if (target == null && call.m_Target is Component)
                    target = ((Component)call.m_Target).gameObject;
                if (target != null)
                    target.SendMessageToComponents(call.m_MethodName, arg);
            }
        }
    }

    [Serializable]
    internal sealed class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> calls;

        private List<UnityAction> Calls
        {
            get { if (calls == null) calls = new List<UnityAction>(); return calls; }
        }

        public void AddListener(UnityAction call)
        {
            Calls.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Calls.RemoveAll(c => c == call);
        }

        public void Invoke()
        {
            InvokePersistent(null);
            // Like Unity: listeners added or removed while invoking take effect on the next Invoke.
            foreach (UnityAction call in Calls.ToArray())
                call();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> calls;

        private List<UnityAction<T0>> Calls
        {
            get { if (calls == null) calls = new List<UnityAction<T0>>(); return calls; }
        }

        public void AddListener(UnityAction<T0> call)
        {
            Calls.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> call in Calls.ToArray())
                call(arg0);
        }
    }
}
