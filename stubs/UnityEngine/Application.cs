// Stand-in for Unity's Application (UnityEngine), written from the game's calls.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback s_LogCallback;
        internal static int s_LoadedLevel = -1;
        internal static string s_LoadedLevelName = "";

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// Always true here; Unity answers false when it finds the application was altered after it
        /// was built.
        /// </summary>
        public static bool genuine { get { return true; } }

        public static string persistentDataPath
        {
            get
            {
                // Unity gives a folder fixed by the platform; here it comes from an environment
                // variable or else a temp subfolder, which is created on each read.
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "UnityPersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        public static int loadedLevel { get { return s_LoadedLevel; } }
        public static string loadedLevelName { get { return s_LoadedLevelName; } }
        public static bool isLoadingLevel { get { return PlayerLoop.IsLoading; } }

        public static void LoadLevel(string name) { PlayerLoop.RequestLoad(name, false); }
        public static void LoadLevel(int index) { PlayerLoop.RequestLoad(PlayerLoop.SceneName(index), false); }
        public static AsyncOperation LoadLevelAsync(string name) { return PlayerLoop.RequestLoad(name, false); }
        public static void LoadLevelAdditive(string name) { PlayerLoop.RequestLoad(name, true); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return PlayerLoop.RequestLoad(name, true); }

        public static void Quit() { PlayerLoop.s_QuitRequested = true; }
        /// <summary>
        /// Only logs the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }
        public static void RegisterLogCallbackThreaded(LogCallback handler) { s_LogCallback = handler; }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English, Unknown }
}
