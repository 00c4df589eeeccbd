// Stand-in for Unity's Debug (UnityEngine): writes to the console and to the Application log callback.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return PlayerLoop.DebugBuild; } }

        public static void Log(object message) { Write(message, null, LogType.Log); }
        /// <summary>
        /// The context is ignored; Unity uses it to point at that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write(message, null, LogType.Log); }
        public static void LogWarning(object message) { Write(message, null, LogType.Warning); }
        public static void LogWarning(object message, Object context) { Write(message, null, LogType.Warning); }
        public static void LogError(object message) { Write(message, null, LogType.Error); }
        public static void LogError(object message, Object context) { Write(message, null, LogType.Error); }
        public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception); }
        /// <summary>
        /// Draws nothing; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }

        static void Write(object message, string stackTrace, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            if (stackTrace != null) Console.WriteLine(stackTrace);
            Application.LogCallback callback = Application.s_LogCallback;
            if (callback != null) callback(text, stackTrace ?? "", type);
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }
}
