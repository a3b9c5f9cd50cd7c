// Stand-in for Unity's UnityEvent/UnityAction: the calls set in the scene (persistent), then the runtime
// listeners, invoked in order; RemoveAllListeners removes only the runtime ones.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> calls = new List<Delegate>();
        /// <summary>
        /// Unity builds persistent calls from the event's serialized scene data. This stub holds
        /// only what AddPersistentListener adds, and it runs them ahead of the runtime listeners.
        /// </summary>
        readonly List<Delegate> persistentCalls = new List<Delegate>();
        protected void AddCall(Delegate d) { if (d != null) calls.Add(d); }
        protected void AddPersistentCall(Delegate d) { persistentCalls.Add(d); }
        protected void RemoveCall(Delegate d) { calls.RemoveAll(c => c.Equals(d)); }
        public void RemoveAllListeners() { calls.Clear(); }
        protected void InvokeAll(Action<Delegate> call) { foreach (var d in persistentCalls.Concat(calls).ToArray()) call(d); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        // What the scene's own wiring sets on the event (the host's scene builders call it).
        public void AddPersistentListener(UnityAction call) { AddPersistentCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { InvokeAll(d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { InvokeAll(d => ((UnityAction<T0>)d)(arg0)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(d => ((UnityAction<T0, T1>)d)(arg0, arg1)); }
    }
}
