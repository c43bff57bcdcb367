// Stand-in for Unity (UnityEngine): Debug logging through a replaceable ILogHandler; the default writes to the console.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);

        void LogException(Exception exception, Object context);
    }

    public interface ILogger
    {
        ILogHandler logHandler { get; set; }
    }

    internal sealed class ConsoleLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            var text = args == null || args.Length == 0 ? format : string.Format(format, args);
            Console.WriteLine(logType == LogType.Log ? text : "[" + logType + "] " + text);
        }

        public void LogException(Exception exception, Object context)
        {
            Console.WriteLine("[Exception] " + exception);
        }
    }

    internal sealed class Logger : ILogger
    {
        public ILogHandler logHandler { get; set; }
    }

    public static class Debug
    {
        internal static readonly ILogHandler defaultHandler = new ConsoleLogHandler();

        public static ILogger logger { get; } = new Logger { logHandler = defaultHandler };

        // The program runs as a release build; only a test's own call makes it a development build.
        public static bool isDebugBuild { get; internal set; }

        public static void SetDevelopmentBuildForTest(bool value) => isDebugBuild = value;

        private static void Write(LogType type, object message)
        {
            logger.logHandler.LogFormat(type, null, "{0}", message == null ? "Null" : message.ToString());
        }

        public static void Log(object message) => Write(LogType.Log, message);

        public static void Log(Color color, string message) => Write(LogType.Log, message);

        public static void LogFormat(string format, params object[] args) => logger.logHandler.LogFormat(LogType.Log, null, format, args);

        public static void LogFormat(Color color, string format, params object[] args) => LogFormat(format, args);

        public static void LogWarning(object message) => Write(LogType.Warning, message);

        public static void LogError(object message) => Write(LogType.Error, message);

        public static void LogErrorFormat(string format, params object[] args) => logger.logHandler.LogFormat(LogType.Error, null, format, args);

        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context) => logger.logHandler.LogException(exception, context);

        /// <summary>
        /// Draws nothing here, whereas Unity draws the line in the Scene view for the given
        /// duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true)
        {
        }
    }
}
