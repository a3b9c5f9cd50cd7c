// Stand-in for Unity's Debug and logger: writes to the console with a level prefix and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        static readonly object s_lock = new object();
        public static Logger unityLogger { get; } = new Logger();

        internal static void Write(LogType type, string msg, string stack, string shown = null)
        {
            if (!unityLogger.logEnabled) return;
            lock (s_lock)
            {
                string prefix = type == LogType.Log ? "[Log] " : type == LogType.Warning ? "[Warning] " : type == LogType.Assert ? "[Assert] " : type == LogType.Exception ? "[Exception] " : "[Error] ";
                Console.Out.WriteLine(prefix + (shown ?? msg));
            }
            Application.RaiseLog(msg, stack ?? "", type);
        }
        public static void Log(object message) => Write(LogType.Log, Str(message), null);
        /// <summary>
        /// The context object is dropped; in Unity it only links the message to an object in the
        /// Editor console.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message), null);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(LogType.Error, Str(message), Environment.StackTrace);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", exception.ToString());
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", Environment.StackTrace); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message), Environment.StackTrace); }
        static string Str(object o) => o == null ? "Null" : o is Object uo && !uo ? "null" : o.ToString();
    }
}
