// Stand-in for Unity's UnityEngine.Application: persistentDataPath (the setting UNITY_PERSISTENT_DATA_PATH, else
// ~/.local/share/TownGame, created if missing), version and product name, the log events, Quit (sets
// UnityEngine.Host.Player.QuitRequested for the host to act on) and OpenURL (logged only).
using System;
using System.IO;
using UnityEngine.Host;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        static readonly StackTraceLogType[] stackTraceTypes = DefaultStackTraceTypes();

        static StackTraceLogType[] DefaultStackTraceTypes() => new[]
        {
            StackTraceLogType.ScriptOnly, StackTraceLogType.ScriptOnly, StackTraceLogType.None,
            StackTraceLogType.None, StackTraceLogType.ScriptOnly,
        };

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "TownGame");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "TownGame_Data");
        /// <summary>
        /// version and productName are fixed strings in this stub. Unity takes them from the
        /// build's player settings.
        /// </summary>
        public static string version => "2.1.3";
        public static string productName => "TownGame";
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// systemLanguage always reports English in this stub. Unity reports the operating system's
        /// language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) =>
            stackTraceTypes[(int)logType] = stackTraceType;

        public static void Quit() => Player.QuitRequested = true;

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        internal static bool WantsStackTrace(LogType type) =>
            (logMessageReceived is not null || logMessageReceivedThreaded is not null) && stackTraceTypes[(int)type] != StackTraceLogType.None;

        internal static void RaiseLog(string message, string trace, LogType type)
        {
            try
            {
                logMessageReceivedThreaded?.Invoke(message, trace, type);
                logMessageReceived?.Invoke(message, trace, type);
            }
            catch (Exception e) { Console.Out.WriteLine("[Exception] in a log handler: " + e); }
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
            DefaultStackTraceTypes().CopyTo(stackTraceTypes, 0);
            targetFrameRate = -1;
        }
    }
}
