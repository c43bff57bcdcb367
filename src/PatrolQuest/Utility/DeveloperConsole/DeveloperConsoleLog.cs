/*
 * Log viewer console page. Buttons load either the current session's log or a saved log file into
 * a static array of lines, each line is tagged with a Unity LogType for its colour, and the lines
 * are shown 100 to a page with previous and next buttons. All state is static, so the loaded log
 * and the page number persist across GUI passes until the next load. Send buttons pass the current
 * log or a saved file name to the console's SendLogs.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Utility.DeveloperConsole
{
    public static class DeveloperConsoleLog
    {
        /// <summary>
        /// Indexed by (int)LogType, which in Unity runs Error, Assert, Warning, Log, Exception:
        /// errors, asserts and exceptions are red, warnings yellow and plain logs white.
        /// </summary>
        private static Color[] colorData = new Color[]
        {
            Color.red,
            Color.red,
            Color.yellow,
            Color.white,
            Color.red
        };
        private static int lineInPage = 100;
        private static int currentPage = 0;

        private static string[] logs = new string[0];
        /// <summary>
        /// Parallel to logs, but it only ever grows, so after a shorter log is loaded its extra
        /// tail is never read.
        /// </summary>
        private static LogType[] types = new LogType[0];

        [DeveloperConsolePage]
        private static void Log(DeveloperConsole console)
        {
            GUILayout.BeginVertical();

            PaintOpenLogButtons(console);
            PaintSendButtons(console);
            PaintVerticalSpace(console);
            PaintLogControls(console);
            PaintLogStrings(console);

            GUILayout.EndVertical();
        }

        private static void PaintLogStrings(DeveloperConsole console)
        {
            int fromIndex = currentPage * lineInPage;
            int maxIndex = Mathf.Min(fromIndex + lineInPage, logs.Length);
            for (int i = fromIndex; i < maxIndex; i++)
            {
                GUILayout.BeginHorizontal();

                string logString = logs[i];

                // GUI.contentColor is global GUI state, so it is set just before each line's label
                // is drawn.
                GUI.contentColor = colorData[(int)types[i]];
                console.DrawLabel(logString);

                GUILayout.EndHorizontal();
            }
        }

        private static void PaintOpenLogButtons(DeveloperConsole console)
        {
            GUILayout.BeginHorizontal();

            if (console.DrawButton("Current Log"))
            {
                UpdateLog(console, string.Empty, true);
            }

            for (int i = 0; i < console.SaveLogs.LogFileNames.Count; i++)
            {
                string logFileName = console.SaveLogs.LogFileNames[i];
                // Names whose file is missing are skipped, so a load button appears only for files
                // present during this GUI pass.
                if (System.IO.File.Exists(logFileName))
                {
                    if (console.DrawButton("Load " + System.IO.Path.GetFileName(logFileName)))
                    {
                        UpdateLog(console, logFileName, false);
                    }
                }
            }

            GUILayout.EndHorizontal();
        }

        private static void PaintSendButtons(DeveloperConsole console)
        {
            GUILayout.BeginHorizontal();

            if (console.DrawButton("Send", 2))
            {
                SendLog(console, string.Empty, true);
            }

            for (int i = 0; i < console.SaveLogs.LogFileNames.Count; i++)
            {
                string logFileName = console.SaveLogs.LogFileNames[i];

                if (System.IO.File.Exists(logFileName))
                {
                    if (console.DrawButton("Send", 2))
                    {
                        SendLog(console, logFileName);
                    }
                }
            }

            GUILayout.EndHorizontal();
        }

        private static void PaintVerticalSpace(DeveloperConsole console)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Space(console.ButtonSpace);
            GUILayout.EndHorizontal();
        }

        private static void PaintLogControls(DeveloperConsole console)
        {
            GUILayout.BeginHorizontal();

            if (console.DrawButton("<", 2))
            {
                currentPage--;
                UpdateCurrentPage();
            }

            // The page counter is drawn as a button whose click result is ignored; pages are
            // zero-based, so three pages show "0 / 2".
            console.DrawButton(currentPage + " / " + (GetTotalPages() - 1), 2);

            if (console.DrawButton(">", 2))
            {
                currentPage++;
                UpdateCurrentPage();
            }

            GUILayout.FlexibleSpace();

            GUILayout.Space(console.ButtonSpace);

            GUILayout.Space(console.ButtonSpace);

            GUILayout.EndHorizontal();
        }

        private static void SendLog(DeveloperConsole console, string fileName, bool isCurrent = false)
        {
            Debug.Log($"send log={fileName} isCurrent={isCurrent}");
            console.SendLogs(fileName, isCurrent);
        }

        private static void UpdateLog(DeveloperConsole console, string fileName, bool isCurrent = false)
        {
            string logFile = string.Empty;

            if (!isCurrent)
            {
                logFile = console.SaveLogs.ReadLogFile(fileName);
            }
            else
            {
                logFile = console.SaveLogs.LoadCurrentLog();
            }

            // Escaped "\n" sequences (a backslash followed by n) become real line breaks before
            // the split, and RemoveEmptyEntries drops blank lines.
            logFile = logFile.Replace("\\n", "\n");
            logs = logFile.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);

            if (types.Length < logs.Length)
            {
                types = new LogType[logs.Length];
            }

            // Declared outside the loop so that an untagged line, such as a stack-trace line,
            // keeps the type of the nearest tagged line above it; lines before any tag count as
            // Log. Tags are tested in this order and the first match wins.
            LogType logType = LogType.Log;

            for (int i = 0; i < logs.Length; i++)
            {
                string log = logs[i];

                if (log.Contains("[Error]"))
                {
                    logType = LogType.Error;
                }
                else if (log.Contains("[Assert]"))
                {
                    logType = LogType.Assert;
                }
                else if (log.Contains("[Warning]"))
                {
                    logType = LogType.Warning;
                }
                else if (log.Contains("[Log]"))
                {
                    logType = LogType.Log;
                }
                else if (log.Contains("[Exception]"))
                {
                    logType = LogType.Exception;
                }

                types[i] = logType;
            }

            // A load always jumps to the last page; for an empty log GetTotalPages returns 1, so
            // the page becomes 0.
            currentPage = GetTotalPages() - 1;
            UpdateCurrentPage();
        }

        private static void UpdateCurrentPage()
        {
            currentPage = Mathf.Clamp(currentPage, 0, GetTotalPages() - 1);
        }

        private static int GetTotalPages()
        {
            if (logs.Length == 0)
            {
                return 1;
            }
            else
            {
                // Ceiling division: 250 lines give 2 + 1 = 3 pages, and 200 lines give 2.
                return logs.Length / lineInPage + (logs.Length % lineInPage > 0 ? 1 : 0);
            }
        }
    }
}
