// Stand-in for Unity's MonoBehaviour: coroutines and Invoke timers run by EngineLoop; callbacks found by reflection.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_destroyed || m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineLoop.AddCoroutine(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Lifecycle.FindMessage(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var co = StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
            if (co != null) co.m_methodName = methodName;
            return co;
        }
        public void StopCoroutine(IEnumerator routine) { if (routine != null) EngineLoop.StopCoroutines(c => c.m_owner == this && c.m_root == routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(string methodName) => EngineLoop.StopCoroutines(c => c.m_owner == this && c.m_methodName == methodName);
        public void StopAllCoroutines() => EngineLoop.StopCoroutines(c => c.m_owner == this);

        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineLoop.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => EngineLoop.CancelInvoke(this, methodName);
        public bool IsInvoking() => EngineLoop.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => EngineLoop.IsInvoking(this, methodName);
    }

    static class Lifecycle
    {
        static readonly ConcurrentDictionary<(Type, string), MethodInfo> s_cache = new ConcurrentDictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name) => s_cache.GetOrAdd((type, name), k =>
        {
            for (var t = k.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == k.Item2 && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition) return m;
            return null;
        });
        internal static bool Has(Type type, string name) => Find(type, name) != null;

        internal static MethodInfo FindMessage(Type type, string name, object arg)
        {
            MethodInfo none = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
                    if (ps.Length == 0 && none == null) none = m;
                }
            return none;
        }

        internal static void Call(Behaviour b, string name)
        {
            if (!(b is MonoBehaviour)) return;
            var m = Find(b.GetType(), name);
            if (m != null) Invoke(b, m, null);
        }
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                var r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb && mb.gameObject != null && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (Exception ex) { Debug.LogException(ex); }
            return null;
        }
    }
}
