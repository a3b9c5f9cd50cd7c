// Stand-in for Unity's Application: data paths from a settable root, platform, version, log event, Quit flag.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public static class Application
    {
        static string Cwd => Directory.GetCurrentDirectory();
        static string s_persistent, s_cache, s_data, s_streaming;
        static string Ensure(string p) { try { Directory.CreateDirectory(p); } catch (IOException) { } return p; }
        public static string persistentDataPath { get => Ensure(s_persistent ?? Path.Combine(Cwd, "PersistentData")); set => s_persistent = value; }
        public static string temporaryCachePath { get => Ensure(s_cache ?? Path.Combine(Cwd, "TemporaryCache")); set => s_cache = value; }
        public static string dataPath { get => s_data ?? Path.Combine(Cwd, "Assets"); set => s_data = value; }
        public static string streamingAssetsPath { get => s_streaming ?? Path.Combine(Cwd, "Assets", "StreamingAssets"); set => s_streaming = value; }
        /// <summary>
        /// Settable here, and Android unless the host changes it, while in Unity this property is
        /// read-only and reports the platform that is running.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.standin.app";
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        internal static void RaiseLog(string msg, string stack, LogType type)
        {
            if (EngineLoop.IsMainThread) logMessageReceived?.Invoke(msg, stack, type);
            else if (logMessageReceived != null) EngineLoop.Post(() => logMessageReceived?.Invoke(msg, stack, type));
        }

        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (EngineLoop.QuitRequested) return;
            Debug.Log("Application.Quit(" + exitCode + ")");
            foreach (var go in GameObject.s_all.ToArray()) go.Deliver("OnApplicationQuit", null);
            EngineLoop.QuitRequested = true;
            quitting?.Invoke();
        }
        /// <summary>
        /// Only logs the address, while Unity opens it on the device.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
    }
}
