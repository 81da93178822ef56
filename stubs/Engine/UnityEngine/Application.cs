// Stand-in for UnityEngine.Application: data folders from the environment, the log event, and the app's settings.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Japanese = 22, English = 10, Unknown = 42 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        internal static void RaiseLog(string c, string s, LogType t) { logMessageReceived?.Invoke(c, s, t); logMessageReceivedThreaded?.Invoke(c, s, t); }

        static string _persistent;
        public static string persistentDataPath
        {
            get
            {
                if (_persistent == null)
                {
                    var dir = Environment.GetEnvironmentVariable("PLAYER_DATA_DIR");
                    if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "quaritro-player-" + Environment.ProcessId);
                    Directory.CreateDirectory(dir);
                    _persistent = dir;
                }
                return _persistent;
            }
        }
        public static string temporaryCachePath { get { var d = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(d); return d; } }
        public static string streamingAssetsPath { get { return Environment.GetEnvironmentVariable("STREAMING_ASSETS_DIR") ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        /// <summary>
        /// Fixed at Android whatever the host; Unity reports the real platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get { return "quaritro.client"; } }
        public static string productName { get { return "Quaritro"; } }
        public static string unityVersion { get { return "stand-in"; } }
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        /// <summary>
        /// Only logs; Unity opens the URL.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { quitting?.Invoke(); EngineHost.quitRequested = true; }
        /// <summary>
        /// Drops the exit code, which Unity passes on.
        /// </summary>
        public static void Quit(int exitCode) { Quit(); }
    }
}
