/*
 * Stores player data in Unity PlayerPrefs. It offers typed get/set helpers over string keys, some
 * flag and counter properties, and the PlayerProgress object saved as one XML string under the
 * "Progress" key. Loading happens when the DI container injects GlobalConfig, because the Config
 * setter calls LoadProgress, so Progress is null until then. Changes to Progress are written only
 * when SaveProgress runs, directly or through SetTaskComplete, SetLastTrackId or ResetProgress.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using UnityDI;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers;
using System;

namespace DRARITEC.PatrolQuest.Assets.Scripts.PlayerData
{
    public class PersistentData
    {
        private readonly LevelProgress _levelProgress = new LevelProgress();
        private GlobalConfig _config;
        private PlayerProgress _progress;

        public PersistentData()
        {
            Debug.Log("Init PersistentData");
        }

        [Dependency]
        public GlobalConfig Config
        {
            private get => _config;
            set
            {
                _config = value;
                // Injection drives loading. Assigning Config again reloads progress from storage
                // and drops unsaved changes.
                LoadProgress(() => Debug.Log("First Start"));
            }
        }

        public PlayerProgress Progress
        {
            get { return _progress; }
        }

        public LevelProgress LevelProgress
        {
            get { return _levelProgress; }
        }

        public int ApplicationStartedCount
        {
            get { return GetInt("ApplicationStartedCount", 0); }
            // Any assignment adds one to the stored count; the assigned value itself isn't used.
            set
            {
                int count = GetInt("ApplicationStartedCount", 0);
                count += 1;
                SetValue("ApplicationStartedCount", count);
            }
        }


        public void UpdateApplicationTime()
        {
            // Only the first call records a time, so the stored value marks the earliest launch
            // that called this.
            if (!HasValue("ApplicationStartedTime"))
            {
                SetValue("ApplicationStartedTime", DateTime.Now.ToString());
            }
        }

        public int GetApplicationTime()
        {

            DateTime startTime;
            // A missing or unparseable value yields 0. Example: start 10:00 and now 13:45 gives
            // 3.75 hours, truncated to 3.
            if (!DateTime.TryParse(GetString("ApplicationStartedTime", string.Empty), out startTime))
            {
                return 0;
            }
            var currTime = DateTime.Now;
            var diff = currTime - startTime;
            return (int)diff.TotalHours;
        }

        /// <summary>
        /// Set by LoadProgress: true when no saved progress string existed.
        /// </summary>
        public bool AppFirstLaunch { get; private set; }

        public bool IsFirstStart
        {
            // True while the key is absent. The setter writes the key whatever value is assigned,
            // so any assignment makes this false until ResetProgress or Clear removes it.
            get { return !HasValue("IsFirstStart"); }
            set { SetValue("IsFirstStart", true); }
        }

        public bool IsMusicEnabled
        {
            get
            {
                // Writes the default on the first read so the key exists afterwards; the same
                // pattern follows for sound and the final video.
                if (!HasValue("IsMusicEnabled"))
                {
                    SetValue("IsMusicEnabled", true);
                }
                return GetBool("IsMusicEnabled", true);
            }
            set
            {
                SetValue("IsMusicEnabled", value);
            }
        }

        public bool IsSoundEnabled
        {
            get
            {
                if (!HasValue("IsSoundEnabled"))
                {
                    SetValue("IsSoundEnabled", true);
                }
                return GetBool("IsSoundEnabled", true);
            }
            set
            {
                SetValue("IsSoundEnabled", value);
            }
        }

        public bool IsFinalVideoWatched
        {
            get
            {
                if (!HasValue("IsFinalVideoWatched"))
                {
                    SetValue("IsFinalVideoWatched", false);
                }
                return GetBool("IsFinalVideoWatched", false);
            }
            set
            {
                SetValue("IsFinalVideoWatched", value);
            }
        }

        public void SetTaskComplete(int taskId)
        {
            // Duplicates are ignored, and a new id is saved immediately.
            if (_progress.TaskIdComplete.Contains(taskId))
                return;

            _progress.TaskIdComplete.Add(taskId);
            SaveProgress();
        }

        public bool IsTaskComplete(int taskId)
        {
            foreach (var id in _progress.TaskIdComplete)
            {
                if (id == taskId)
                    return true;
            }

            return false;
        }

        public int GetNextCollectedSound(int listCount)
        {
            int prevValue = GetInt("LastCollectedSound", -1);
            // Cycles round-robin over 0..listCount-1. For listCount 3 with nothing stored, calls
            // give 0, 1, 2, then 0 again; a stored value too large for a smaller list also wraps
            // to 0.
            int nextValue = prevValue + 1 < listCount ? prevValue + 1 : 0;
            SetValue("LastCollectedSound", nextValue);
            return nextValue;
        }

        public int GetLastTrackId(TaskType trackType)
        {
            // -1 means no track is stored yet for this task type.
            if (!HasValue("LastMusicTrack_" + trackType.ToString()))
            {
                return -1;
            }
            int lastTrackId = GetInt("LastMusicTrack_" + trackType.ToString(), 0);
            return lastTrackId;
        }

        public void SetLastTrackId(TaskType trackType, int trackId)
        {
            SetValue("LastMusicTrack_" + trackType.ToString(), trackId);
            // The track id goes to its own key; SaveProgress additionally rewrites the whole
            // progress XML.
            SaveProgress();
        }

        public void Clear()
        {
            // Removes every key, including the saved progress. The in-memory Progress object is
            // untouched, and a later SaveProgress writes it back.
            PlayerPrefs.DeleteAll();
        }

        public bool HasValue(string id)
        {
            return PlayerPrefs.HasKey(id);
        }

        public void SetValue(string id, int value)
        {
            PlayerPrefs.SetInt(id, value);
        }

        public void SetValue(string id, float value)
        {
            PlayerPrefs.SetFloat(id, value);
        }

        public void SetValue(string id, string value)
        {
            PlayerPrefs.SetString(id, value);
        }

        public void SetValue(string id, bool value)
        {
            PlayerPrefs.SetInt(id, value ? 1 : 0);
        }

        public int GetInt(string id, int def)
        {
            return PlayerPrefs.GetInt(id, def);
        }

        public float GetFloat(string id, float def)
        {
            return PlayerPrefs.GetFloat(id, def);
        }

        public string GetString(string id, string def)
        {
            return PlayerPrefs.GetString(id, def);
        }

        public bool GetBool(string id, bool def)
        {
            // Only a stored 1 reads as true; with no key the default applies.
            return PlayerPrefs.GetInt(id, def ? 1 : 0) == 1 ? true : false;
        }

        /// <summary>
        /// Returns the value before adding delta, while PreIncrement returns it after. With nothing
        /// stored and default arguments, PostIncrement returns 0, PreIncrement returns 1, and both
        /// store 1.
        /// </summary>
        public int PostIncrement(string id, int defValue = 0, int delta = 1)
        {
            var temp = GetInt(id, defValue);
            SetValue(id, temp + delta);
            return temp;
        }

        public int PreIncrement(string id, int defValue = 0, int delta = 1)
        {
            var temp = GetInt(id, defValue) + delta;
            SetValue(id, temp);
            return temp;
        }

        private void LoadProgress(Action onFirstStart)
        {
            string data = GetString("Progress", string.Empty);
            // An empty string, whether stored or missing, counts as a first launch.
            if (data == string.Empty)
            {
                _progress = new PlayerProgress();
                AppFirstLaunch = true;
                onFirstStart();
            }
            else
            {
                this.AppFirstLaunch = false;
                try
                {
                    _progress = ReadFromString<PlayerProgress>(data);
                }
                catch (System.Exception exception)
                {
                    // Corrupt or incompatible XML is logged and replaced by empty progress;
                    // AppFirstLaunch stays false and onFirstStart isn't called.
                    Debug.LogException(exception);
                    Debug.LogError("Не удалось загрузить прогресс игрока");
                    _progress = new PlayerProgress();
                }
            }

            // Start characters from GlobalConfig are added only when the list is empty, and they
            // reach storage at the next SaveProgress.
            if (_progress.AvailableCharacters.Count > 0)
            {
                return;
            }

            foreach (var character in Config.StartCharacters)
            {
                _progress.AvailableCharacters.Add(character);
            }
        }

        public void ResetProgress()
        {
            PlayerPrefs.DeleteKey("IsFinalVideoWatched");
            PlayerPrefs.DeleteKey("IsFirstStart");
            // Keeps characters, skins and purchases; every other field returns to its
            // PlayerProgress default.
            _progress = new PlayerProgress
            {
                AvailableCharacters = _progress.AvailableCharacters,
                SkinsData = _progress.SkinsData,
                Purchases = _progress.Purchases
            };
            SaveProgress();
        }

        public void SaveProgress()
        {
            SetValue("Progress", SaveToString(_progress));
        }

        public static string SaveToString<T>(T obj) where T : class, new()
        {
            string result = null;

            using (var textWriter = new StringWriter())
            {
                var xmlSerializer = new XmlSerializer(typeof(T));
                var emptyNamespaces = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace keeps the default xmlns
                // attributes out of the output.
                emptyNamespaces.Add(string.Empty, string.Empty);
                xmlSerializer.Serialize(textWriter, obj, emptyNamespaces);

                result = textWriter.ToString();
            }
            return result;
        }

        public static T ReadFromString<T>(string src) where T : class, new()
        {
            T result;

            using (var textReader = new StringReader(src))
            {
                var xmlSerializer = new XmlSerializer(typeof(T));
                var emptyNamespaces = new XmlSerializerNamespaces();
                emptyNamespaces.Add(string.Empty, string.Empty);
                // The reader refuses DTDs and has no resolver, so nothing outside the string is
                // fetched while parsing.
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (var xmlReader = XmlReader.Create(textReader, readerSettings))
                {
                    result = (T)xmlSerializer.Deserialize(xmlReader);
                }
            }
            return result;
        }
    }
}
