/*
 * Collects log messages in one persistent console instance. Messages come from Unity's log event
 * once CaptureAllLogs subscribes it, or from the static Log helpers, which pass no stack trace.
 * Every static property and method reaches its state through the singleton instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugConsole : AutoSingletonBehaviour<DebugConsole> {
    /// <summary>
    /// One entry holds the text, the severity, the stack trace (null from the static helpers) and
    /// an expanded flag that starts false.
    /// </summary>
    private class LogMessage {
        public string message;
        public LogType logType;
        public string stack;
        public bool expanded;

        public LogMessage(string m, string s, LogType t) {
            message = m;
            logType = t;
            stack = s;
            expanded = false;
        }
    }

    private Vector2 _scrollPosition;
    private List<LogMessage> _messages = new List<LogMessage>();
    private bool _visible = true;
    private float _height = 300;

    public static bool visible {
        get { return instance._visible; }
        set { instance._visible = value; }
    }
    public static float height {
        get { return instance._height; }
        set { instance._height = value; }
    }

    public override void Awake() {
        base.Awake();

        // Kept across scene loads so the captured messages persist.
        DontDestroyOnLoad(this.gameObject);
    }

    public static void CaptureAllLogs(bool display = true) {
        if (display) {
            // Each true call adds another subscription, so repeated calls record each log that
            // many times; false removes one.
            Application.logMessageReceived += instance.LogCallback;
        } else {
            Application.logMessageReceived -= instance.LogCallback;
        }
    }

    private void LogCallback(string log, string trace, LogType type) {
        AddMessage(log, trace, type);
    }

    public static void Log(string message) {
        instance.AddMessage(message, null, LogType.Assert);
    }
    public static void LogError(string message) {
        instance.AddMessage(message, null, LogType.Error);
    }
    public static void LogException(string message) {
        instance.AddMessage(message, null, LogType.Exception);
    }
    public static void LogWarning(string message) {
        instance.AddMessage(message, null, LogType.Warning);
    }

    public static void Clear() {
        instance._messages.Clear();
    }

    private void AddMessage(string message, string stack, LogType type) {
    }
}
