/*
 * Collects gameplay timings and choices and sends each as a named event with parameters to every
 * configured statistics service. Timing pairs record Time.unscaledTime at the start and turn the
 * difference into milliseconds, or into summed seconds for runs, at the stop. A road mission
 * begins in StartLoadRoadTimer, and its run timing starts when the load time is sent. SendEndTask
 * for a finished task turns the total run time and the move clicks into a speed bucket.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Assets.Scripts.Statistics;
using System.Collections.Generic;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers
{
    public class StatisticManager : MonoBehaviour
    {
        /// <summary>
        /// Set together by StartLoadRoadTimer. While the ID is empty, StopLoadRoadTimer sends
        /// nothing.
        /// </summary>
        private float _lastTimeRoad;
        private string _lastRoadStartedID;

        private float _lastTimeMovie;

        /// <summary>
        /// Main menu load time in milliseconds, set by StopLoadMainMenu and added to the movie time
        /// in StopMovie.
        /// </summary>
        private long _loadStartMenuTime;
        private float _lastTimeMainMenu;
        /// <summary>
        /// _lastRunTime marks the start of the current run, _allRunTime sums the finished runs in
        /// seconds, and _moveClickCount counts move presses since the mission began.
        /// </summary>
        private float _lastRunTime;
        private float _allRunTime;
        private int _moveClickCount;
        private bool _isRun;

        [Dependency]
        public PersistentData PersistentData { private get; set; }

        /// <summary>
        /// Reads the Android secure-settings android_id through JNI on every access, via the
        /// current activity's content resolver. It relies on Android Java classes, so it needs an
        /// Android player.
        /// </summary>
        public static string DeviceId
        {
            get
            {
                var androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                var androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
                var contentResolver =
                  androidJavaObject.Call<AndroidJavaObject>("getContentResolver");
                var settingsSecureClass = new AndroidJavaClass("android.provider.Settings$Secure");
                string androidId = settingsSecureClass.CallStatic<string>("getString", contentResolver, "android_id");
                return androidId;
            }
        }

        /// <summary>
        /// Initialize and every send loop over this serialized list in order. An empty list makes
        /// all of them do nothing.
        /// </summary>
        [SerializeField] private List<AbstractStatisticsService> _wrappers = new List<AbstractStatisticsService>();

        /// <summary>
        /// Resets the run state so that each mission's speed figure covers only its own runs and
        /// clicks.
        /// </summary>
        private void StartNewMission()
        {
            _isRun = false;
            _lastRunTime = 0f;
            _allRunTime = 0f;
            _moveClickCount = 0;
        }

        private void EndMission()
        {
            // With no move clicks there is no average to compute, so no speed event is sent.
            if (_moveClickCount == 0)
            {
                Debug.LogError("Extrematus! Division by zero");
                return;
            }

            // Twice the average run time per click, in seconds. For example, 30 s of running over
            // 20 clicks gives 30 / 20 * 2 = 3, which lands in the 2 - 4 bucket.
            float clickTime = _allRunTime / _moveClickCount * 2f;

            Debug.Log($"Event click = {clickTime}");

            // Each matching range check overwrites result, so the label sent is that of the range
            // clickTime falls inside.
            string result = string.Empty;

            if (clickTime < 0.5f)
                result = "<0.5";

            if (clickTime > 0.5f && clickTime < 1f)
                result = "0,5 - 1";

            if (clickTime > 1f && clickTime < 1.5f)
                result = "1 - 1,5";

            if (clickTime > 1.5f && clickTime < 2f)
                result = "1,5 - 2";

            if (clickTime > 2 && clickTime < 4)
                result = "2 - 4";

            if (clickTime > 4 && clickTime < 8)
                result = "4 - 8";

            if (clickTime > 8 && clickTime < 16)
                result = "8 - 16";

            if (clickTime > 16 && clickTime < 32)
                result = "16 - 32";

            if (clickTime > 32)
                result = ">32";

            SendClickCount(result);
        }

        public void ClickMoveButton()
        {
            _moveClickCount++;
        }

        public void StartRun()
        {
            _isRun = true;

            _lastRunTime = Time.unscaledTime;
        }

        public void StopRun()
        {
            // A stop without a matching start is ignored, so no run is counted twice.
            if (!_isRun)
            {
                Debug.Log("Ahtung! Run in not start!");
                return;
            }

            _isRun = false;

            // Only stopped runs reach the total. A run still active when EndMission runs is not
            // counted.
            float time = Time.unscaledTime - _lastRunTime;

            _allRunTime += time;
        }

        public void StartLoadRoadTimer(string roadId)
        {
            // Starting a road also starts a new mission, clearing the run totals and the click
            // count.
            StartNewMission();

            _lastRoadStartedID = roadId;
            _lastTimeRoad = Time.unscaledTime;
        }

        public void StopLoadRoadTimer()
        {
            if (string.IsNullOrEmpty(_lastRoadStartedID))
            {
                Debug.Log("Loading time tracker error!");
                return;
            }

            // Elapsed seconds become whole milliseconds, truncated: 2.3456 s becomes 2345.
            var time = (long)((Time.unscaledTime - _lastTimeRoad) * 1000d);

            // SendLoadRoadTime also starts the run timer, so running is measured from the end of
            // loading.
            SendLoadRoadTime(_lastRoadStartedID, time);
        }

        public void StartMovie()
        {
            _lastTimeMovie = Time.unscaledTime;
        }

        public void StopMovie()
        {
            long movieTime = (long)((Time.unscaledTime - _lastTimeMovie) * 1000d);

            // The reported start time is menu load plus movie, in milliseconds. A 1.5 s menu load
            // (1500) and a 2 s movie (2000) give 3500. StopLoadMainMenu must run first, or an
            // older or zero menu time is used.
            long loadTime = _loadStartMenuTime + movieTime;

            SendTrackerStart(loadTime);
        }

        public void StartLoadMainMenu()
        {
            _lastTimeMainMenu = Time.unscaledTime;
        }

        public void StopLoadMainMenu()
        {
            _loadStartMenuTime = (long)((Time.unscaledTime - _lastTimeMainMenu) * 1000d);
        }

        private void SendTrackerStart(long loadTime)
        {
            Debug.Log($"Statistic TRACKER_START={loadTime}");

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["TIME"] = loadTime.ToString();

            SendStatisticEvent("TRACKER_START", parameters);
        }

        private void StartApplication()
        {
            // Increments the persisted launch count that SendPurchaseSuccessful reads later.
            PersistentData.ApplicationStartedCount++;

            PersistentData.UpdateApplicationTime();
        }

        private string GetStatisticMinigameID(MinigameTypes minigame)
        {
            // Joins the minigame with the character type CharactersToMinigames gives for it,
            // separated by an underscore.
            return minigame + "_" + CharactersToMinigames.GetCharacterType(minigame);
        }

        private string GetStatisticIDG(List<CharacterTypes> girls)
        {
            string idg = string.Empty;

            foreach (var character in girls)
            {
                // Only the first name has no leading underscore. Two characters give First_Second,
                // and an empty list gives an empty string.
                string ch = string.IsNullOrEmpty(idg) ? character.ToString() : "_" + character.ToString();

                idg = idg + ch;
            }

            return idg;
        }

        /// <summary>
        /// Call only after PersistentData is injected, because StartApplication uses it before the
        /// services are initialized.
        /// </summary>
        public void Initialize()
        {
            StartApplication();

            foreach (var service in _wrappers)
            {
                service.Initialize();
            }
        }

        public void SendStatisticEvent(string eventId)
        {
            foreach (var service in _wrappers)
            {
                service.SendEvent(eventId);
            }
        }

        public void SendStatisticEvent(string eventId, Dictionary<string, object> parameters)
        {
            foreach (var service in _wrappers)
            {
                service.SendEvent(eventId, parameters);
            }
        }

        public void SendScreen(string screen)
        {
            Debug.Log("Statistic SCREEN_CHANGE=" + screen);

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["IDS"] = screen;

            SendStatisticEvent("SCREEN_CHANGE", parameters);
        }

        public void SendEndRoad(bool isEnd, string roadId)
        {
            Debug.Log("Statistic END_ROAD=" + isEnd);

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            // The value joins the road ID with True or False, for example roadId_True, under the
            // key TRUE whatever the outcome.
            parameters["TRUE"] = roadId + "_" + isEnd;

            SendStatisticEvent("END_ROAD", parameters);
        }

        public void SendEndTask(bool isEnd, string tasksNumber)
        {
            // Only a finished task closes the mission and sends its speed bucket. The END_TASK
            // event is sent either way.
            if (isEnd)
                EndMission();

            Debug.Log("Statistic END_TASK=" + isEnd);

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["TRUE"] = tasksNumber + "_" + isEnd;

            SendStatisticEvent("END_TASK", parameters);
        }

        public void SendGame(MinigameTypes minigameID)
        {
            Debug.Log("Statistic GAME=" + minigameID);

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["minigameID"] = GetStatisticMinigameID(minigameID);

            SendStatisticEvent("GAME", parameters);
        }

        public void SendGameTime(MinigameTypes minigameID, bool isLong)
        {
            Debug.Log("Statistic SendGameTime=" + minigameID);

            // isLong only chooses the event name; the parameters are the same.
            string eventId = isLong ? "LONG_GAME" : "FAST_GAME";

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["minigameID"] = GetStatisticMinigameID(minigameID);

            SendStatisticEvent(eventId, parameters);
        }

        public void SendLevelTime(string roadID, bool isLong)
        {
            Debug.Log("Statistic SendLevelTime=" + roadID + "=" + isLong);

            string eventId = isLong ? "LONG_ROAD" : "FAST_ROAD";

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["ROAD"] = roadID;

            SendStatisticEvent(eventId, parameters);
        }

        public void SendReturnGame()
        {
            Debug.Log("Statistic SendReturnGame");

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["PlayerID"] = DeviceId;

            SendStatisticEvent("RETURN", parameters);
        }

        public void SendGameChoice(string characterType)
        {    
            Debug.Log("Statistic SendGirlChange =" + characterType);

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["IDG"] = characterType;

            SendStatisticEvent("Choice_GAME", parameters);
        }

        public void SendGirlSelectedToTrack(string characterType)
        {
            Debug.Log("Statistic SendGirlSelectedToTrack =" + characterType);

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["IDG"] = characterType;

            SendStatisticEvent("Choice_Girl", parameters);
        }

        public void SendGirlsSelectedToTrack(List<CharacterTypes> characters)
        {
            Debug.Log("Statistic SendGirlsSelectedToTrack =" + characters.Count);

            string idg = GetStatisticIDG(characters);

            // Exactly two characters use the _2 event. Any other count, including one or zero,
            // uses the _3 event.
            string eventId = characters.Count == 2 ? "Choice_ALL_Girl_2" : "Choice_ALL_Girl_3";

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["IDG"] = idg;

            SendStatisticEvent(eventId, parameters);
        }

        public void SendPurchaseSuccessful(List<string> inAppId, string place)
        {
            foreach (string inApp in inAppId)
            {
                // Strips a fixed package prefix so the events carry the short product ID. IDs
                // without that prefix pass through unchanged.
                string id = inApp.Replace("com.fenbemex.patrolquest.", string.Empty);

                Debug.Log("Statistic SendPurchaseSuccessful = " + id);

                // Each purchase sends three events: the place of purchase, the stored launch count
                // and the stored application time.
                string eventId = "InApp_INSPECTION_" + id;

                Dictionary<string, object> parameters = new Dictionary<string, object>();

                parameters["ID"] = id;
                parameters["Place"] = place;

                SendStatisticEvent(eventId, parameters);

                eventId = "InApp_NUMBER_" + id;

                Dictionary<string, object> number = new Dictionary<string, object>();

                number["NUMBER"] = PersistentData.ApplicationStartedCount;

                SendStatisticEvent(eventId, number);

                eventId = "InApp_TIME_" + id;

                Dictionary<string, object> time = new Dictionary<string, object>();

                time["TIME"] = PersistentData.GetApplicationTime();

                SendStatisticEvent(eventId, time);
            }
        }

        /// <summary>
        /// Receives the whole-millisecond value from StopLoadRoadTimer as a float, and starts the
        /// run timer before sending.
        /// </summary>
        private void SendLoadRoadTime(string roadId, float time)
        {
            StartRun();

            string eventId = "TRACKER_" + roadId;

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["TIME"] = time;

            SendStatisticEvent(eventId, parameters);
        }

        public void SendBadEndGame(string gameId, string minigameObject)
        {
            // The gameId and minigameObject are joined with an underscore under the minigameId
            // key.
            string id = gameId + "_" + minigameObject;

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["minigameId"] = id;

            SendStatisticEvent("BAD_END_GAME", parameters);
        }

        public void SendDress(string character, string dressId)
        {
            Debug.Log("Statistic SendDress = " + dressId);

            string eventId = "Choice_DRESS_Pack_" + character;

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["DressId"] = dressId;

            SendStatisticEvent(eventId, parameters);
        }

        private void SendClickCount(string clicks)
        {
            Debug.Log("Statistic SendClicks = " + clicks);

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["SPEED"] = clicks;

            SendStatisticEvent("Speed_TAP", parameters);
        }
    }
}
