// Stand-in for Unity (UnityEngine): Application, Screen, SystemInfo and the Android bridge as inert holders.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android = 11,
        IPhonePlayer = 8
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        English = 10,
        Russian = 30
    }

    public static class Application
    {
        // Set by the host (Engine.SetPaths).
        private static string _persistentDataPath;

        public static string dataPath { get; internal set; } = AppContext.BaseDirectory;

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            internal set { _persistentDataPath = value; }
        }

        public static string temporaryCachePath
        {
            get
            {
                var path = Path.Combine(persistentDataPath, "Cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static bool isPlaying { get; internal set; } = true;

        // The project's settings, handed by the host (Engine.SetProjectSettings).
        public static string productName { get; internal set; }

        public static string bundleIdentifier { get; internal set; }

        public static string unityVersion => "5.6.0f3";

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            // Only records the link in Engine.OpenedUrls and logs it, whereas Unity hands the link
            // to the system to open.
            Engine.OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            // Only raises Engine.Quitting and logs, whereas Unity shuts the player down and
            // ignores the call in the editor.
            Engine.Quitting = true;
            Debug.Log("Application.Quit");
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;

        /// <summary>
        /// A fixed value here, whereas Unity reports the screen's actual dpi, or 0 when it can't be
        /// read.
        /// </summary>
        public static float dpi => 160f;

        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Environment.MachineName;

        public static string deviceModel => "PC";

        public static string deviceName => Environment.MachineName;

        public static string graphicsDeviceName => "Null Device";

        public static string operatingSystem => Environment.OSVersion.ToString();

        public static string processorType => Environment.ProcessorCount + " x " + System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture;
    }

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className)
        {
        }

        /// <summary>
        /// No Java runs here: this gives the type's default value, or a new empty AndroidJavaObject
        /// when that type is asked for, whereas Unity calls the Java method through JNI.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            return Inert<T>();
        }

        public T GetStatic<T>(string fieldName)
        {
            return Inert<T>();
        }

        // Settings.Secure.getString(resolver, "android_id") answers the device's id, as on a device.
        public T CallStatic<T>(string methodName, params object[] args)
        {
            return methodName == "getString" && args.Length == 2 && args[1] as string == "android_id"
                ? (T)(object)SystemInfo.deviceUniqueIdentifier
                : Inert<T>();
        }

        private static T Inert<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("") : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
