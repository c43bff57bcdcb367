// Stand-in for GameAnalytics (GameAnalyticsSDK): records each design event and writes it to the Debug log.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static readonly List<string> Events = new List<string>();

        public static void NewDesignEvent(string eventName)
        {
            Record(eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record(eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        private static void Record(string text)
        {
            Events.Add(text);
            Debug.Log("[GameAnalytics] " + text);
        }
    }
}
