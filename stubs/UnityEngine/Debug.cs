// Stand-in for UnityEngine.Debug: every message goes through Application.logMessageReceived and is
// printed to standard output.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only four Debug calls exist, none taking Unity's context object argument.
    /// </summary>
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {

        public static void Log(object message) { Application.Emit(Str(message), "", LogType.Log); }
        public static void LogWarning(object message) { Application.Emit(Str(message), "", LogType.Warning); }
        public static void LogError(object message) { Application.Emit(Str(message), "", LogType.Error); }
        public static void LogException(Exception e) { Application.Emit(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception); }

        private static string Str(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
