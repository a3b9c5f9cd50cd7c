// Stand-in for the EzComponents library: serializable events and setter components that pass a value on.
using System;
using UnityEngine;

namespace EzComponents
{
    [Serializable] public class UnityEvent : UnityEngine.Events.UnityEvent { }
    [Serializable] public class BoolEvent : UnityEngine.Events.UnityEvent<bool> { }
    [Serializable] public class StringEvent : UnityEngine.Events.UnityEvent<string> { }
    [Serializable] public class TransformEvent : UnityEngine.Events.UnityEvent<Transform> { }

    // Each setter keeps the last value and passes it to its inspector-wired event.
    public class BoolSetter : MonoBehaviour
    {
        public bool value;
        public BoolEvent onSet = new BoolEvent();
        public void Set(bool v) { value = v; onSet.Invoke(v); }
    }

    public class StringSetter : MonoBehaviour
    {
        public string value;
        public StringEvent onSet = new StringEvent();
        public void Set(string v) { value = v; onSet.Invoke(v); }
    }

    public class TransformSetter : MonoBehaviour
    {
        public Transform value;
        public TransformEvent onSet = new TransformEvent();
        public void Set(Transform v) { value = v; onSet.Invoke(v); }
    }
}
