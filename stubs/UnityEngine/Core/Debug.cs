// Stand-in for UnityEngine.Debug: writes "[Log] msg", "[Warning] msg", "[Error] msg", "[Exception] ..." lines to the console.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public interface ILogger
    {
        LogType filterLogType { get; set; }
    }

    internal sealed class ConsoleLogger : ILogger
    {
        public LogType filterLogType { get; set; } = LogType.Log;

        internal bool Allows(LogType type)
        {
            return type == LogType.Exception || filterLogType == LogType.Exception || type <= filterLogType;
        }

        internal void Write(LogType type, string message)
        {
            if (!Allows(type))
            {
                return;
            }
            lock (this)
            {
                Console.Out.WriteLine("[" + type + "] " + message);
            }
        }
    }

    public class Debug
    {
        private static readonly ConsoleLogger _logger = new ConsoleLogger();

        public static ILogger unityLogger
        {
            get { return _logger; }
        }

        public static bool isDebugBuild
        {
            // This is fixed at true here, while Unity returns false in release players.
            get { return true; }
        }

        public static void Log(object message)
        {
            _logger.Write(LogType.Log, Text(message));
        }

        /// <summary>
        /// The context object is dropped here and in the other context overloads. Unity keeps it
        /// with the log entry so the editor can select that object.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            _logger.Write(LogType.Warning, Text(message));
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogWarningFormat(Object context, string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogError(object message)
        {
            _logger.Write(LogType.Error, Text(message));
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogErrorFormat(Object context, string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            string trace = exception.StackTrace == null ? "" : Environment.NewLine + exception.StackTrace;
            _logger.Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message + trace);
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
