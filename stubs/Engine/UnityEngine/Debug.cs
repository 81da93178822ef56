// Stand-in for UnityEngine.Debug: log lines go to standard output and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger { bool logEnabled { get; set; } LogType filterLogType { get; set; } void Log(object message); }

    public static class Debug
    {
        class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
            public LogType filterLogType { get; set; } = LogType.Log;
            public void Log(object message) { Debug.Log(message); }
        }
        public static ILogger unityLogger { get; } = new Logger();
        public static ILogger logger { get { return unityLogger; } }
        /// <summary>
        /// Always true here; Unity reports whether the build is a development build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static bool developerConsoleVisible { get; set; }

        static void Write(LogType type, object message, string stack = "")
        {
            // Only logEnabled is checked; filterLogType is ignored here, while Unity's logger
            // drops the types it filters out.
            if (!unityLogger.logEnabled) return;
            var text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, stack, type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        // The message with the frame it was thrown in, so a log line says where.
        public static void LogException(Exception exception)
        {
            var stack = exception.StackTrace ?? "";
            var first = stack.Split('\n')[0].Trim();
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + (first.Length > 0 ? " (" + first + ")" : ""), stack);
        }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void Break() { }
    }
}
