// Stand-in for Unity's Android bridge: a device stand-in that logs each call; native callbacks come back as SendMessage from the host.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string m_class;
        public AndroidJavaObject(string className, params object[] args) { m_class = className; Debug.Log("[Android] new " + className + "(" + string.Join(", ", args ?? new object[0]) + ")"); }
        internal AndroidJavaObject(string className, bool quiet) { m_class = className; }
        // What the device answers per method or field name (e.g. "getNetworkType" → 1 for Wi-Fi), set by the host; else the default.
        public static readonly System.Collections.Generic.Dictionary<string, object> Returns = new System.Collections.Generic.Dictionary<string, object>();
        static T Result<T>(string what) => Returns.TryGetValue(what.Substring(what.LastIndexOf('.') + 1), out var r) && r is T t ? t : typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(what, true) : default;
        static string Args(object[] args) => string.Join(", ", args ?? new object[0]);
        public void Call(string methodName, params object[] args) => Debug.Log("[Android] " + m_class + "." + methodName + "(" + Args(args) + ")");
        public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return Result<T>(m_class + "." + methodName); }
        public void CallStatic(string methodName, params object[] args) => Call(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => Call<T>(methodName, args);
        public T Get<T>(string fieldName) { Debug.Log("[Android] get " + m_class + "." + fieldName); return Result<T>(m_class + "." + fieldName); }
        public T GetStatic<T>(string fieldName) => Get<T>(fieldName);
        public void Set<T>(string fieldName, T val) => Debug.Log("[Android] set " + m_class + "." + fieldName + " = " + val);
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { Debug.Log("[Android] class " + className); }
    }
}
