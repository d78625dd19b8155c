// Stand-in for the Crasheye crash-reporting SDK: collects error, assert and exception logs.
using System.Collections.Generic;
using UnityEngine;

public static class Crasheye
{
    /// <summary>The collected logs, each "Type: message".</summary>
    public static readonly List<string> Logs = new List<string>();
    /// <summary>Subscribes once (calling it again does not double the logs).</summary>
    public static void RegisterLogCallback()
    {
        Application.logMessageReceived -= OnLog;
        Application.logMessageReceived += OnLog;
    }

    static void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            lock (Logs) Logs.Add(type + ": " + condition);
    }
}
