// Stand-in for AppMetrica (Yandex): records each reported event and writes it to the Debug log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AppMetrica
{
    public static readonly List<string> Events = new List<string>();

    public static AppMetrica Instance { get; } = new AppMetrica();

    public void ReportEvent(string message)
    {
        Record(message);
    }

    public void ReportEvent(string message, Dictionary<string, object> parameters)
    {
        Record(message + " {" + string.Join(", ", parameters.Select(p => p.Key + ": " + p.Value)) + "}");
    }

    private static void Record(string text)
    {
        Events.Add(text);
        Debug.Log("[AppMetrica] " + text);
    }
}
