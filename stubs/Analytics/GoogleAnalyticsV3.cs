// Stand-in for Google Analytics V3 (Unity plugin): records each hit (event, screen, timing) and writes it to the Debug log.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public static readonly List<string> Events = new List<string>();

    private void Awake()
    {
        PerformCustomInitialization();
    }

    protected virtual void PerformCustomInitialization()
    {
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Record($"event {eventCategory}/{eventAction}/{eventLabel}/{value}");
    }

    public void LogScreen(string title)
    {
        Record("screen " + title);
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        Record($"timing {timingCategory}/{timingInterval}/{timingName}/{timingLabel}");
    }

    private static void Record(string text)
    {
        Events.Add(text);
        Debug.Log("[GoogleAnalyticsV3] " + text);
    }
}
