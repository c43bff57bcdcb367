using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace UnityUi.Localization
{
    /// <summary>
    /// Texts by key for the device language. The table is the Resources text asset "Localization":
    /// a JSON object {language: {key: text}}, read once.
    /// </summary>
    public static class Localization
    {
        private static Dictionary<string, Dictionary<string, string>> _table;

        /// <summary>
        /// "Russian" on a Russian device, "English" on any other.
        /// </summary>
        public static string language
        {
            get { return Application.systemLanguage == SystemLanguage.Russian ? "Russian" : "English"; }
        }

        /// <summary>
        /// A key with no text in the current language comes back as itself, with a warning.
        /// </summary>
        public static string Get(string key)
        {
            if (_table == null)
            {
                _table = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(
                    Resources.Load<TextAsset>("Localization").text);
            }

            Dictionary<string, string> texts;
            string text;
            if (key != null && _table.TryGetValue(language, out texts) && texts.TryGetValue(key, out text))
            {
                return text;
            }

            Debug.LogWarning("[Localization::Get] No " + language + " text for key " + key);
            return key;
        }
    }
}
