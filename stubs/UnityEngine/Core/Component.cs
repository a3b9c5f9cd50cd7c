// Stand-in for Unity's Component and Behaviour: access to the owning GameObject, enabled state and its callbacks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        /// <summary>
        /// After the component is destroyed, this still returns its old GameObject, and transform
        /// does likewise, whereas Unity throws MissingReferenceException when a destroyed component
        /// is accessed.
        /// </summary>
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.m_transform;
        public override string name { get => m_gameObject?.name; set { if (m_gameObject != null) m_gameObject.name = value; } }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public bool CompareTag(string t) => m_gameObject.CompareTag(t);

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public Component GetComponent(string type) => m_gameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public Component[] GetComponents(Type type) => m_gameObject.GetComponents(type);
        public void GetComponents<T>(List<T> results) => m_gameObject.GetComponents(results);
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => m_gameObject.GetComponentInChildren(type);
        public Component GetComponentInChildren(Type type, bool includeInactive) => m_gameObject.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_gameObject.GetComponentsInChildren(includeInactive, results);
        public void GetComponentsInChildren<T>(List<T> results) => m_gameObject.GetComponentsInChildren(results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => m_gameObject.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
        public Component GetComponentInParent(Type type) => m_gameObject.GetComponentInParent(type);
        public T[] GetComponentsInParent<T>() => m_gameObject.GetComponentsInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive) => m_gameObject.GetComponentsInParent<T>(includeInactive);
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) => m_gameObject.GetComponentsInParent(type, includeInactive);

        public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_gameObject.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => m_gameObject.SendMessage(methodName, options);
        public void BroadcastMessage(string methodName) => m_gameObject.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => m_gameObject.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => m_gameObject.BroadcastMessage(methodName, parameter, options);

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            if (this is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (this is Behaviour b) { b.Disable(); b.CallDestroy(); }
            m_destroyed = true;
            m_gameObject?.m_components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        internal bool m_awoken, m_enabledCalled, m_destroyCalled;
        public bool enabled
        {
            get => m_enabled;
            // A destroyed behaviour still accepts and reports enabled and only skips the
            // callbacks; Unity throws MissingReferenceException instead.
            set { if (m_enabled == value) return; m_enabled = value; if (m_gameObject != null && !m_destroyed) RefreshState(m_gameObject.activeInHierarchy); }
        }
        public bool isActiveAndEnabled => m_enabledCalled;
        internal void SetEnabledSilently(bool v) { m_enabled = v; }

        internal void RefreshState(bool active)
        {
            if (m_gameObject == null) return;
            if (!m_gameObject.CanWake) { m_gameObject.DeferWake(); return; }
            if (active && !m_awoken)
            {
                m_awoken = true;
                if (this is MonoBehaviour mb) { EngineLoop.Register(mb); Lifecycle.Call(this, "Awake"); }
                if (m_destroyed || !m_gameObject.activeInHierarchy) return;
            }
            bool want = active && m_enabled && !m_destroyed;
            if (want == m_enabledCalled) return;
            m_enabledCalled = want;
            if (want) Lifecycle.Call(this, "OnEnable");
            else { Lifecycle.Call(this, "OnDisable"); if (!active && this is MonoBehaviour mb) mb.StopAllCoroutines(); }
        }
        internal void Disable()
        {
            if (m_enabledCalled) { m_enabledCalled = false; Lifecycle.Call(this, "OnDisable"); }
            if (this is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
        }
        internal void CallDestroy()
        {
            if (m_awoken && !m_destroyCalled) { m_destroyCalled = true; Lifecycle.Call(this, "OnDestroy"); }
        }
    }
}
