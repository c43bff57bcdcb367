// Stand-in for Fabric Crashlytics: keeps the recent log lines a crash report would carry.
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        private const int MaxLines = 1000;

        public static readonly List<string> Events = new List<string>();

        // Not echoed to the Debug log: the game's log handler feeds every Debug line here.
        public static void Log(string message)
        {
            lock (Events)
            {
                if (Events.Count == MaxLines)
                {
                    Events.RemoveAt(0);
                }
                Events.Add(message);
            }
        }
    }
}
