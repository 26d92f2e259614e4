// Stand-in for UnityEngine.Application: paths that the player sets, a mobile platform, the log
// callbacks (printed to standard output) and Quit.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { English = 10 }
    public enum ThreadPriority { High = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Func<bool> wantsToQuit;
        public static event Action quitting;

        /// <summary>Whether log lines are printed to standard output (the tests may turn it off).</summary>
        public static bool PrintLog { get; set; } = true;

        private static string _persistentDataPath;
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    _persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(_persistentDataPath);
                }
                return _persistentDataPath;
            }
            set { _persistentDataPath = value; Directory.CreateDirectory(value); PlayerPrefs.Reload(); }
        }
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static string identifier { get; set; } = "com.evtatix.game";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = 60;
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        private static bool _inLogCallback;

        internal static void Emit(string condition, string stackTrace, LogType type)
        {
            if (PrintLog) Console.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + condition + (type == LogType.Exception ? "\n" + stackTrace : ""));
            // As in Unity, a message logged by a log handler is not handed to the handlers again.
            if (_inLogCallback) return;
            _inLogCallback = true;
            try
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
                logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            }
            finally { _inLogCallback = false; }
        }

        public static void Quit() { Quit(0); }
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null && !wantsToQuit()) return;
            quitting?.Invoke();
            Engine.Quit();
        }

        /// <summary>What OpenURL was last asked to open; nothing is opened on this machine.</summary>
        public static string LastOpenedUrl { get; private set; }
        public static void OpenURL(string url) { LastOpenedUrl = url; Debug.Log("OpenURL: " + url); }
    }
}
