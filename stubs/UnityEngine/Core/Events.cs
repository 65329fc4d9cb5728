// Stand-in for UnityEngine.Events: UnityEvent with 0..3 arguments and the UnityAction delegates.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        internal readonly List<System.Delegate> _listeners = new List<System.Delegate>();

        // Calls set in the editor (in a prefab: "_onClick": {"m_PersistentCalls": [{"m_Target": "@", "m_MethodName": "OnClick"}]});
        // run before the listeners added in code.
        [SerializeField] internal PersistentCall[] m_PersistentCalls = new PersistentCall[0];

        internal void InvokePersistent()
        {
            foreach (PersistentCall call in m_PersistentCalls)
            {
                call.Invoke();
            }
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        internal void Add(System.Delegate listener)
        {
            _listeners.Add(listener);
        }

        internal void Remove(System.Delegate listener)
        {
            int index = _listeners.LastIndexOf(listener);
            if (index >= 0)
            {
                _listeners.RemoveAt(index);
            }
        }

        internal System.Delegate[] Snapshot()
        {
            return _listeners.ToArray();
        }
    }

    // One editor-set call: a public method without arguments on the target (a GameObject: the first of its components that has it).
    [System.Serializable]
    internal sealed class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;

        internal void Invoke()
        {
            Object target = m_Target;
            if (target is GameObject gameObject)
            {
                target = System.Array.Find(gameObject.GetComponents<Component>(), c => c.GetType().GetMethod(m_MethodName, System.Type.EmptyTypes) != null);
            }
            target?.GetType().GetMethod(m_MethodName, System.Type.EmptyTypes)?.Invoke(target, null);
        }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            InvokePersistent();
            foreach (System.Delegate d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (System.Delegate d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [System.Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (System.Delegate d in Snapshot())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }

    [System.Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0, T1, T2> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (System.Delegate d in Snapshot())
            {
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
            }
        }
    }
}
