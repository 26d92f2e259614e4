// Stand-in for UnityEngine.Debug: every message goes through Application.logMessageReceived and is
// printed to standard output.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }
        public static ILogger unityLogger { get; } = new Logger();

        public static void Log(object message) { Application.Emit(Str(message), "", LogType.Log); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Application.Emit(Str(message), "", LogType.Warning); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Application.Emit(Str(message), "", LogType.Error); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e) { Application.Emit(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception); }
        public static void LogException(Exception e, Object context) { LogException(e); }
        public static void LogAssertion(object message) { Application.Emit(Str(message), "", LogType.Assert); }
        public static void Assert(bool condition) { if (!condition) LogAssertion("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogAssertion(message); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d = 0, bool depthTest = true) { }
        public static void DrawRay(Vector3 a, Vector3 b) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c, float d = 0) { }
        public static void Break() { }

        private static string Str(object message) { return message == null ? "Null" : message.ToString(); }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(object message);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public void Log(object message) { if (logEnabled) Debug.Log(message); }
    }
}
