/*
 * Downloads a JSON manifest that maps file names to integer versions. It then fetches each listed
 * file whose version is newer than the one saved in PlayerPrefs for the current language, and
 * writes it under the persistent data path. Files come from the CDN root plus the bundle
 * identifier when a network is reachable, and from streaming assets otherwise. StartDownload loads
 * the manifest and hands it to DownLoadFiles, whose callback saves the manifest and raises Done
 * with the last .html name seen. Nothing starts on its own unless _isLoatStart is set; otherwise
 * LoadingFiles must be called.
 */
using System;
using System.IO;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace DRARITEC.Market
{
    public class LoadingMarket : MarketBase
    {
        [SerializeField]
        private string _root = "http://cdn.example";

        [SerializeField]
        protected string _file = "files.json";

        [SerializeField]
        private bool _isLoatStart;

        public event Action<string> Done;

        private string fileHtml;

        private void Start()
        {
            if (_isLoatStart)
            {
                LoadingFiles();
            }
        }

        public void LoadingFiles()
        {
            StartCoroutine(StartDownload());
        }

        private string Language
        {
            // Returns "ru" for a Russian system language and "en" for every other language; this
            // value is part of the PlayerPrefs key and of the file paths.
            get { return Application.systemLanguage == SystemLanguage.Russian ? "ru" : "en"; }
        }

        private IEnumerator StartDownload()
        {
            string file = _file;
            // With _file "files.json" and _folder "shop", the manifest path becomes
            // "shop/android_files.json".
            file = string.Format("android_{0}", file);
            if (!string.IsNullOrEmpty(_folder))
            {
                file = $"{_folder}/{file}";
            }

            var url = Application.internetReachability == NetworkReachability.NotReachable
                ? Path.Combine(Application.streamingAssetsPath, file)
                : $"{_root}/{Application.bundleIdentifier}/{file}";

            var www = new WWW(url);
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                var jObj = www.text;
                // The manifest must be a JSON object mapping each name to an int version.
                var files = JsonConvert.DeserializeObject<Dictionary<string, int>>(jObj);

                StartCoroutine(DownLoadFiles(files, () =>
                {
                    // Runs only after the whole loop ends. Entries that failed are already removed
                    // from files, so the versions are saved without them and those files are
                    // fetched again next time.
                    PlayerPrefs.SetString(string.Format("marketFiles_{0}", Language), JsonConvert.SerializeObject(files));
                    if (Done != null)
                    {
                        Done(fileHtml);
                    }
                }));
            }
            else
            {
                Debug.LogError(string.Format("File {0} not found", url));
            }
        }

        private IEnumerator DownLoadFiles(Dictionary<string, int> files, Action callback)
        {
            // Holds the versions saved on the last run and stays empty when none exist, so every
            // file is downloaded.
            Dictionary<string, int> marketFiles = new Dictionary<string, int>();
            if (PlayerPrefs.HasKey(string.Format("marketFiles_{0}", Language)))
            {
                marketFiles = JsonConvert.DeserializeObject<Dictionary<string, int>>(
                    PlayerPrefs.GetString(string.Format("marketFiles_{0}", Language)));
            }

            // Iterates over a copy of the keys so that files.Remove inside the loop doesn't break
            // enumeration.
            var names = new List<string>(files.Keys);
            int i = 0;
            foreach (string file in names)
            {
                if (file.Contains(".html"))
                {
                    // Set even when the file is skipped, so Done reports the last name containing
                    // ".html" in key order.
                    fileHtml = file;
                }

                // The callback fires when i reaches names.Count, so it runs on the last name
                // whichever branch handles it. An empty manifest never calls it.
                i++;
                // A saved version 3 against a manifest version 3 skips the file; a manifest
                // version 4 downloads it.
                if (marketFiles.ContainsKey(file) && marketFiles[file] >= files[file])
                {
                    Debug.LogWarning(string.Format("File {0} not change", file));

                    if (i >= names.Count)
                    {
                        callback();
                    }

                    continue;
                }

                var url = file;
                if (file.Contains(".html"))
                {
                    url = !string.IsNullOrEmpty(_folder) ? $"{_folder}/{url}" : url;
                }
                else
                {
                    // HTML files are fetched from the folder root and other files from a language
                    // subfolder, for example "shop/en/icon.png".
                    url = !string.IsNullOrEmpty(_folder)
                        ? string.Format("{0}/{1}/{2}", _folder, Language, url)
                        : string.Format("{0}/{1}", Language, url);
                }

                url = Application.internetReachability == NetworkReachability.NotReachable
                    ? Path.Combine(Application.streamingAssetsPath, url)
                    : $"{_root}/{Application.bundleIdentifier}/{url}";

                var www = new WWW(url);
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    Debug.Log("Finish download file: " + file);
                }
                else
                {
                    Debug.LogError(www.error);
                    files.Remove(file);
                    if (i >= names.Count)
                    {
                        callback();
                    }

                    continue;
                }

                byte[] htmlByte;
                if (file.Contains(".html"))
                {
                    string strHtml = www.text;
                    // Rewrites the class attribute in the markup to match the device language.
                    strHtml = Application.systemLanguage == SystemLanguage.Russian
                        ? strHtml.Replace("class=\"en\"", "class=\"ru\"")
                        : strHtml.Replace("class=\"ru\"", "class=\"en\"");
                    htmlByte = Encoding.UTF8.GetBytes(strHtml);
                }
                else
                {
                    htmlByte = www.bytes;
                }

                var path = file;
                if (!string.IsNullOrEmpty(_folder))
                {
                    // With a folder set, every file is saved under folder/language, HTML included,
                    // even though HTML is fetched without the language part.
                    path = string.Format("{0}/{1}/{2}", _folder, Language, file);
                }

                var pathSave = string.Format("{0}/{1}", Application.persistentDataPath, path);
                // A name such as "../x" resolves outside the persistent data path, so it is not
                // written and is dropped from the saved manifest.
                if (!IsInsideFolder(Application.persistentDataPath, pathSave))
                {
                    Debug.LogError(string.Format("File {0} is outside the data folder", file));
                    files.Remove(file);
                    if (i >= names.Count)
                    {
                        callback();
                    }

                    continue;
                }

                CreateDirectory(Path.GetDirectoryName(pathSave));
                FileStream fileStream = File.Create(pathSave);
                fileStream.Write(htmlByte, 0, htmlByte.Length);
                fileStream.Close();

                if (i >= names.Count)
                {
                    callback();
                }
            }
        }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // A trailing separator is appended so that a sibling folder such as "data2" does not
            // pass the prefix check for "data".
            var basePath = Path.GetFullPath(baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }

        private void CreateDirectory(string directoryName)
        {
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
        }
    }
}
