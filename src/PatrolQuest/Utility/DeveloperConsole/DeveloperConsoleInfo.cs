/*
 * Console info page that shows read-only labels for frame rate, time, scene, storage paths and
 * device details, all read from live values on each GUI pass. Groups are separated by gaps of the
 * console's ButtonSpace height.
 */
using System;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace DRARITEC.PatrolQuest.Utility.DeveloperConsole
{
    public static class DeveloperConsoleInfo
    {
        [DeveloperConsolePage]
        private static void Info(DeveloperConsole console)
        {
            GUILayout.BeginVertical();

            // Reading Instance creates the FPS counter object if none exists yet, so opening this
            // page alone starts frame counting.
            console.DrawLabel("Fps : " + DeveloperFpsCounter.Instance.Fps);
            console.DrawLabel("Average Fps : " + DeveloperFpsCounter.Instance.AverageFps);
            // UtcNow is in UTC, not in the device's local time zone.
            console.DrawLabel("Current Time : " + DateTime.UtcNow);
            // realtimeSinceStartup is unscaled and keeps running while timeScale is zero, unlike
            // timeSinceLevelLoad below, which is scaled and restarts on each scene load.
            console.DrawLabel("Time From Start Game : " + Time.realtimeSinceStartup);
            console.DrawLabel("Time Since Level Load : " + Time.timeSinceLevelLoad);
            console.DrawLabel("Time Scale : " + Time.timeScale);
            console.DrawLabel("Loaded Level Name : " + SceneManager.GetActiveScene().name);

            GUILayout.Space(console.ButtonSpace);

            GUILayout.Space(console.ButtonSpace);

            GUILayout.Space(console.ButtonSpace);

            console.DrawLabel("Data Path : " + Application.dataPath);
            console.DrawLabel("Persistent Data Path : " + Application.persistentDataPath);
            console.DrawLabel("Temporary Cache Path : " + Application.temporaryCachePath);

            GUILayout.Space(console.ButtonSpace);

            console.DrawLabel("Unity Version : " + Application.unityVersion);
            console.DrawLabel("System Locale : " + Application.systemLanguage);
            console.DrawLabel("Platform : " + Application.platform);
            console.DrawLabel("Device Model : " + SystemInfo.deviceModel);
            console.DrawLabel("Device Name : " + SystemInfo.deviceName);
            console.DrawLabel("Graphics Device Name : " + SystemInfo.graphicsDeviceName);
            console.DrawLabel("Device Unique Identifier : " + SystemInfo.deviceUniqueIdentifier);
            console.DrawLabel("Operating System : " + SystemInfo.operatingSystem);
            console.DrawLabel("Processor Type : " + SystemInfo.processorType);
            // Width and height are the current screen or window size in pixels, and Unity reports
            // dpi as 0 where it cannot determine it.
            console.DrawLabel("Current Resolution : " + Screen.width + " x " + Screen.height);
            console.DrawLabel("Dpi : " + Screen.dpi);

            GUILayout.Space(console.ButtonSpace);

            GUILayout.Space(console.ButtonSpace);

            GUILayout.Space(console.ButtonSpace);

            GUILayout.EndVertical();
        }
    }
}
