// Stand-in for the Unity Logs Viewer: while enabled it collects every Debug log from Application.logMessageReceived; no on-screen GUI.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public class Log
    {
        public string condition, stacktrace;
        public LogType logType;
    }

    public bool show;
    public readonly List<Log> logs = new List<Log>();

    void OnEnable() => Application.logMessageReceived += CaptureLog;
    void OnDisable() => Application.logMessageReceived -= CaptureLog;

    void CaptureLog(string condition, string stacktrace, LogType type)
        => logs.Add(new Log { condition = condition, stacktrace = stacktrace, logType = type });

    // There is no IMGUI here: a draw only records how many collected log lines the window shows (none while disabled).
    public int drawnLines = -1;
    public void OnGUIDraw() { drawnLines = enabled ? logs.Count : 0; }
}

// Stand-in for the Logs Viewer's message receiver: the app only switches it on.
public class ReporterMessageReceiver : MonoBehaviour
{
}
