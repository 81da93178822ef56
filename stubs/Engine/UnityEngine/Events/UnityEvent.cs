// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Always 0 here, because this stub keeps no serialized listeners; Unity counts and invokes
        /// the listeners set in the inspector.
        /// </summary>
        public int GetPersistentEventCount() { return 0; }
        public abstract void RemoveAllListeners();
    }

    [Serializable]
    public abstract class UnityEventList<TDelegate> : UnityEventBase where TDelegate : Delegate
    {
        readonly List<TDelegate> _listeners = new List<TDelegate>();
        public void AddListener(TDelegate call) { _listeners.Add(call); }
        public void RemoveListener(TDelegate call) { _listeners.Remove(call); }
        public override void RemoveAllListeners() { _listeners.Clear(); }
        protected void Each(Action<TDelegate> call) { foreach (var l in _listeners.ToArray()) call(l); }
    }

    [Serializable] public class UnityEvent : UnityEventList<UnityAction> { public void Invoke() { Each(l => l()); } }
    [Serializable] public class UnityEvent<T0> : UnityEventList<UnityAction<T0>> { public void Invoke(T0 a) { Each(l => l(a)); } }
    [Serializable] public class UnityEvent<T0, T1> : UnityEventList<UnityAction<T0, T1>> { public void Invoke(T0 a, T1 b) { Each(l => l(a, b)); } }
    [Serializable] public class UnityEvent<T0, T1, T2> : UnityEventList<UnityAction<T0, T1, T2>> { public void Invoke(T0 a, T1 b, T2 c) { Each(l => l(a, b, c)); } }
    [Serializable] public class UnityEvent<T0, T1, T2, T3> : UnityEventList<UnityAction<T0, T1, T2, T3>> { public void Invoke(T0 a, T1 b, T2 c, T3 d) { Each(l => l(a, b, c, d)); } }
}
