// Stand-in for the Bugsnag error-reporting notifier for Unity (Bugsnag): once created, the log messages
// at or above NotifyLevel are what it would send; they are printed.
using UnityEngine;

public class Bugsnag : MonoBehaviour
{
    public enum LogSeverity { Log, Warning, Assert, Error, Exception }

    private static string _user = "";

    public static LogSeverity NotifyLevel { get; set; } = LogSeverity.Exception;
    public static string ReleaseStage { get; set; } = "production";

    /// <summary>
    /// The apiKey is only printed. Unlike Bugsnag's notifier, this stub sends nothing to Bugsnag's
    /// servers, and OnLog prints each report instead.
    /// </summary>
    public static void createBugsnagInstance(GameObject gameObject, string apiKey)
    {
        DontDestroyOnLoad(gameObject);
        gameObject.AddComponent<Bugsnag>();
        Debug.Log("[Bugsnag] started with key " + apiKey);
    }

    public static void SetUser(string userId, string userName, string userEmail)
    {
        _user = userId;
        Debug.Log("[Bugsnag] user " + userId + " " + userName + " " + userEmail);
    }

    private void OnEnable() { Application.logMessageReceived += OnLog; }
    private void OnDisable() { Application.logMessageReceived -= OnLog; }

    private static void OnLog(string condition, string stackTrace, LogType type)
    {
        LogSeverity severity = type == LogType.Exception ? LogSeverity.Exception : type == LogType.Error ? LogSeverity.Error
            : type == LogType.Assert ? LogSeverity.Assert : type == LogType.Warning ? LogSeverity.Warning : LogSeverity.Log;
        if (severity < NotifyLevel || condition.StartsWith("[Bugsnag]")) return;
        string report = severity + ": " + condition + " (user " + _user + ", stage " + ReleaseStage + ")";
        Debug.Log("[Bugsnag] notify " + report);
    }
}
