// Stand-in for Unity's UnityEngine.Debug and its logger: Log / LogWarning / LogError / LogException go through
// Debug.unityLogger.logHandler (which the game may replace); the default handler prints to the console (warnings
// and errors with a prefix) and raises Application.logMessageReceived and logMessageReceivedThreaded.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public class Logger
    {
        internal Logger(ILogHandler handler) { logHandler = handler; }
        public ILogHandler logHandler { get; set; }
    }

    public static class Debug
    {
        internal static readonly ILogHandler defaultHandler = new ConsoleLogHandler();
        public static Logger unityLogger { get; } = new Logger(defaultHandler);

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context) =>
            (unityLogger.logHandler ?? defaultHandler).LogException(exception, context);

        static void Write(LogType type, object message) =>
            (unityLogger.logHandler ?? defaultHandler).LogFormat(type, null, "{0}", message is null ? "Null" : message);

        sealed class ConsoleLogHandler : ILogHandler
        {
            public void LogFormat(LogType logType, Object context, string format, params object[] args)
            {
                string message = args is null || args.Length == 0 ? format : string.Format(format, args);
                // Any stack trace setting other than None gives the full managed trace here, so
                // ScriptOnly and Full print the same. In Unity, ScriptOnly leaves out the engine's
                // native frames.
                string trace = Application.WantsStackTrace(logType) ? new System.Diagnostics.StackTrace(2, true).ToString() : "";
                Emit(message, trace, logType);
            }

            public void LogException(Exception exception, Object context)
            {
                Emit(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
            }

            static void Emit(string message, string trace, LogType type)
            {
                string prefix = type switch
                {
                    LogType.Warning => "[Warning] ",
                    LogType.Error => "[Error] ",
                    LogType.Assert => "[Assert] ",
                    LogType.Exception => "[Exception] ",
                    _ => "",
                };
                Console.Out.WriteLine(type == LogType.Exception ? prefix + message + "\n" + trace : prefix + message);
                Application.RaiseLog(message, trace, type);
            }
        }
    }
}
