/*
 * Replaces Unity's logger handler with itself on construction and keeps the previous handler.
 * Every message is then timestamped and sent three ways: to the previous handler for the console,
 * to the SaveLogs file and to Crashlytics. Because the handler is installed immediately, SaveLogs
 * must be injected before the first message is logged.
 */
using System;
using System.Diagnostics;
using UnityDI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;


namespace DRARITEC.PatrolQuest.Log
{
    public class PatrolLogHandler : UnityEngine.ILogHandler
    {
        private UnityEngine.ILogHandler _defaultLogHandler = Debug.logger.logHandler;

				[Dependency]
				public SaveLogs SaveLogs { private get; set; }

        public int CountLogs
        {
            get { return SaveLogs.LogFileNames.Count; }
        }

        public PatrolLogHandler()
        {
            Debug.logger.logHandler = this;
        }

        public void LogFormat(UnityEngine.LogType logType, UnityEngine.Object context, string format, params object[] args)
        {
            var log = $"[{DateTime.Now.ToString("d-MM HH:mm:ss")}] " + $"[{logType}] " + string.Format(format, args);
            // The message is already formatted, so it is passed through "{0}"; braces inside it
            // are then not read as placeholders again.
            _defaultLogHandler.LogFormat(logType, context, "{0}", log);
            SaveLogs.WriteMessageToLogFile(log);
            Fabric.Crashlytics.Crashlytics.Log(log);
        }

        public void LogException(Exception exception, Object context)
        {
            // LogCallStack uses Debug.Log, which comes back through LogFormat. Each frame is
            // therefore also timestamped, written to file and sent to Crashlytics, on top of its
            // direct Crashlytics call.
            LogCallStack();
            _defaultLogHandler.LogException(exception, context);
            SaveLogs.WriteMessageToLogFile($"[{DateTime.Now.ToString("d-MM HH:mm:ss")}] [Exception] " + exception);
            Fabric.Crashlytics.Crashlytics.Log(exception.ToString());
        }

        public void LogCallStack()
        {
            var stackTrace = new StackTrace(true);

            for (var i = 0; i < stackTrace.FrameCount; i++)
            {
                var stackFrame = stackTrace.GetFrame(i);

                var log = $" Method: {stackFrame.GetMethod()}, " +
                          $"File: {stackFrame.GetFileName()}, " +
                          $"Line Number: {stackFrame.GetFileLineNumber()}";
                Debug.Log(log);

                Fabric.Crashlytics.Crashlytics.Log(log);
            }
        }
    }
}
