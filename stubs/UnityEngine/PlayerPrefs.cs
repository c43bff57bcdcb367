// Stand-in for Unity (UnityEngine): PlayerPrefs kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            return Values.TryGetValue(key, out var v) && (v is string && typeof(T) == typeof(string) || v is long && typeof(T) == typeof(int) || v is double && typeof(T) == typeof(float))
                ? (T)System.Convert.ChangeType(v, typeof(T))
                : defaultValue;
        }

        public static void SetInt(string key, int value) => Values[key] = (long)value;

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);

        public static void SetFloat(string key, float value) => Values[key] = (double)value;

        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);

        public static void SetString(string key, string value) => Values[key] = value;

        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key) => Values.Remove(key);

        public static void DeleteAll() => Values.Clear();

        /// <summary>
        /// Values stay in memory until Save writes the whole file, and nothing here saves them on
        /// exit, while Unity also writes PlayerPrefs when the application quits.
        /// </summary>
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
    }
}
