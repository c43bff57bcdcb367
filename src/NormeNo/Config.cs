/*
 * Holds the banner settings: the show interval, whether banners are enabled, and the show-first
 * flag. The interval starts from a value saved in PlayerPrefs, or 1440 minutes if none is saved.
 * UpdateConfig waits for a network, checking every 60 seconds. It then tries the URL templates in
 * order, and the first reply that downloads and parses sets all three values. Only the interval is
 * saved, so the two flags go back to their defaults in each new Config.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace NormeNo
{
    public class Config
    {
        private const string ShowBannerIntervalKey = "normeno.show_banner_interval";

        TimeSpan _showBannerInterval;
        bool _showBannerEnabled;
        bool _showBannerFirstTime;

        private const string FileName = "banner_config.json";
        private const string Root = "http://cdn.bannernet.example";

        /// <summary>
        /// The placeholders are: 0 root, 1 lowercased product name, 2 bundle id, 3 file name, 4
        /// platform. The first template gives Root/&lt;bundle id&gt;/android/banner_config.json,
        /// and the last is just Root/banner_config.json.
        /// </summary>
        private readonly string[] Templates =
        {
            "{0}/{2}/{4}/{3}",
            "{0}/{2}/{3}",
            "{0}/{1}/{3}",
            "{0}/{3}"
        };

        public Config()
        {
            // These defaults apply until a remote config has been applied.
            _showBannerEnabled = true;
            _showBannerFirstTime = false;

            var showBannerIntervalInMinutes = PlayerPrefs.GetInt(ShowBannerIntervalKey, 1440);
            _showBannerInterval = TimeSpan.FromMinutes(showBannerIntervalInMinutes);
        }

        public TimeSpan ShowBannerInterval
        {
            get { return _showBannerInterval; }
        }

        public bool ShowBannerEnabled
        {
            get { return _showBannerEnabled; }
        }

        public bool ShowBannerFirstTime
        {
            get { return _showBannerFirstTime; }
        }

        public void UpdateConfig(MonoBehaviour monoBehaviour)
        {
            monoBehaviour.StartCoroutine(UpdateConfigInternal());
        }

        IEnumerator UpdateConfigInternal()
        {
            while (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return new WaitForSeconds(60);
            }

            bool enabled = true;
            bool showFirstTime = false;

            for (int i = 0; i < Templates.Length; i++)
            {
                string url = string.Format(Templates[i], Root, Application.productName.ToLower(), Application.bundleIdentifier, FileName, GetPlatform());
                
                Debug.Log("Getting banner config from url: " + url);
                WWW wwwJson = new WWW(url);
                yield return wwwJson;

                if (!string.IsNullOrEmpty(wwwJson.error))
                {
                    Debug.LogWarning("Can't get banner config: " + wwwJson.error);
                    continue;
                }

                Debug.Log("Config downloaded: " + wwwJson.text);

                int showBannerInterval;
                try
                {
                    var json = JsonConvert.DeserializeObject<Dictionary<string, object>>(wwwJson.text);

                    // "show_banner_interval" must be present and an integer, or the parse fails
                    // and the next template is tried. "enabled" and "show_first" count as true
                    // when they are absent. A JSON true is read as "True", which lowercases to
                    // "true".
                    showBannerInterval = int.Parse(json["show_banner_interval"].ToString());
                    enabled = !json.ContainsKey("enabled") || json["enabled"].ToString().ToLower() == "true";
                    showFirstTime = !json.ContainsKey("show_first") || json["show_first"].ToString().ToLower() == "true";
                }
                catch (Exception ex)
                {
                    Debug.LogWarning("Can't parse config: " + ex);
                    continue;  
                }
                
                Debug.Log("New interval: " + showBannerInterval + " minutes");
                _showBannerInterval = TimeSpan.FromMinutes(showBannerInterval);

                Debug.Log("Show banners: " + enabled);
                _showBannerEnabled = enabled;

                _showBannerFirstTime = showFirstTime;
                
                // Only the interval is saved, so it survives a restart.
                PlayerPrefs.SetInt(ShowBannerIntervalKey, showBannerInterval);
                PlayerPrefs.Save();
                // Stops at the first usable config. If every template fails, the current values
                // stay as they are.
                break;
            }
        }

        /// <summary>
        /// Always returns "android", which fills placeholder {4} in the first template.
        /// </summary>
        static string GetPlatform()
        {
            return "android";
        }
    }
}
