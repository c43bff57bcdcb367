/*
 * Drives a location run: it loads the location, camera, characters and HUD, reacts to the
 * location-loaded event, and turns move-button taps into character and location movement. Each tap
 * stores a real-time timestamp in a queue. Update drops timestamps older than one second, and the
 * queue length becomes MoveSpeed, which publishes a coarse speed level of 0, 1 or 2. Minigame
 * trigger and finish streams toggle the flag that gates taps, and Quit reports statistics and
 * returns to the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LoadingManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Utility.DeveloperConsole;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.GameManagement {
    public class GameManager : MonoBehaviour {
        private const float MovementDuration = 0.75f;
        private const float ClickTimestampLifetime = 1f;
        /// <summary>
        /// Buffered click count above which the published level is 2; with this value, that means
        /// three or more clicks within a second.
        /// </summary>
        private const int ClicksRateBorder = 2;
        private int _moveSpeed;
        private GameHUD _gameUIController;
        private bool _isMoving = true;
        private Queue<float> _clicksBuffer = new Queue<float>();
        /// <summary>
        /// Starts at -1 so the first pre-increment selects voice index 0.
        /// </summary>
        private int _outOfTimeVoiceTackNumber = -1;
        private Subject<int> _speedChangedSubject = new Subject<int>();
        private Subject<Unit> _movementStopedSubject = new Subject<Unit>();

        [Dependency]
        public GlobalConfig Config { private get; set; }

        [Dependency]
        public TasksManager TaskManager { private get; set; }

        [Dependency]
        public AudioManager AudioManager { private get; set; }

        [Dependency]
        public UIManager UIManager { private get; set; }

        [Dependency]
        public DeveloperConsole DeveloperConsole { private get; set; }

        [Dependency]
        public LocationManager LocationManager { private get; set; }

        [Dependency]
        public CharacterManager CharacterManager { private get; set; }

        [Dependency]
        public MinigameManager MinigameManager { private get; set; }

        [Dependency]
        public SceneManager SceneManager { private get; set; }

        [Dependency]
        public LoadingScreenManager LoadingScreenManager { private get; set; }

        [Dependency]
        public PersistentData PersistentData { private get; set; }
        [Dependency]
        public StatisticManager StatisticManager { private get; set; }

        public int MoveSpeed {
            get { return _moveSpeed; }
            private set {
                if (_moveSpeed == value) {
                    return;
                }

                _moveSpeed = value;
                // Publishes a level, not the count: 0 when the value is 0, 2 for more than two
                // buffered clicks, otherwise 1. An unchanged value publishes nothing, but
                // consecutive changes can repeat a level; for example, 3 then 4 clicks each
                // publish 2.
                _speedChangedSubject.OnNext(value == 0 ? 0 : _clicksBuffer.Count > ClicksRateBorder ? 2 : 1);
            }
        }

        public bool IsEditorGameMode {
            get { return DeveloperConsole.IsEditorMode; }
        }

        private string[] OutOfTimeVoiceID {
            get {
                // Narrator clip IDs configured for the selected task's type, cycled by
                // UpdateClicksBuffer.
                return Config.NarratorHurryUpSoundSettings[TaskManager.SelectedTask.Type];
            }
        }

        public IObservable<int> SpeedChangedObservable {
            get { return _speedChangedSubject; }
        }

        public IObservable<Unit> MovementStopedObservable {
            get { return _movementStopedSubject; }
        }

        public void LoadLocation(string locationID) {
            _gameUIController = UIManager.ShowWindow<GameHUD>();
            LocationManager.LoadLocation(locationID);
            // The handler is attached after LoadLocation is called, so it relies on the event
            // being raised later rather than during that call.
            LocationManager.LocationLoaded += OnLocationLoaded;
            CharacterManager.CreateCamera();
            CharacterManager.CreateCharacters();

            if (TaskManager.SelectedTask.ChaseObject != null) {
                _gameUIController.SetChaseController(UIManager.ShowWindow<ChaseUIController>());
            }
            AudioManager.PlayMusic(TaskManager.GetMusicName);
        }

        private void OnLocationLoaded(string locationID) {
            // Unsubscribes first so the handler runs once per LoadLocation call.
            LocationManager.LocationLoaded -= OnLocationLoaded;

            // Clamps the level ID to 1..Count and shifts it to a zero-based index. For example,
            // level 7 with 5 configured sounds plays index 4, and level 0 plays index 0.
            int taskStartVoicTackNumber = Mathf.Clamp(TaskManager.SelectedTask.LevelID, 1, Config.TaskStartSoundSettings.Count) - 1;
            AudioManager.PlaySound(Config.TaskStartSoundSettings[taskStartVoicTackNumber]);

            // Both subscriptions are tied to this component's lifetime through AddTo.
            MinigameManager.MinigameTriggeredObservable.Do(_ => _isMoving = false).Subscribe().AddTo(this);
            MinigameManager.MinigameFinishedObservable.Do(_ => _isMoving = true).Subscribe().AddTo(this);
            if (TaskManager.SelectedTask.ChaseObject != null) {
                ChaseUIController chaseUIController = UIManager.GetWindow<ChaseUIController>();
                chaseUIController.StartMoving();
            }
            StatisticManager.StopLoadRoadTimer();
        }

        public void Quit() {
            // Ignored while the developer console is open, as Move is.
            if (DeveloperConsole.Visible) {
                return;
            }

            // Ending statistics are sent with false before leaving. A bad-end event is added only
            // if a minigame object is active.
            StatisticManager.SendEndRoad(false, TaskManager.SelectedTask.Track.ToString());
            StatisticManager.SendEndTask(false, TaskManager.SelectedTask.LevelID.ToString());
            if (MinigameManager.CurrentMinigameObject != null) {
                StatisticManager.SendBadEndGame(MinigameManager.CurrentMinigameType.ToString(), MinigameManager.CurrentMinigameObject.gameObject.name);
            }

            LoadingScreenManager.ShowLoadingScreen();
            AudioManager.StopMusic();
            // The map and market windows are shown, and the loading screen hidden, only when the
            // scene load completes.
            SceneManager.LoadMainMenuScene()
                .DoOnCompleted(() => {
                    UIManager.ShowWindow<UIManagement.Controllers.Map.MapWindow>();
                    UIManager.ShowWindow<UIManagement.Controllers.Market.MarketWindow>();
                    LoadingScreenManager.HideLoadingScreen();
                })
                .Subscribe();
        }

        public void Move() {
            // The click is recorded in statistics even if it is then ignored.
            StatisticManager.ClickMoveButton();
            if (DeveloperConsole.Visible || !_isMoving) {
                return;
            }

            AddClickTimestampToBuffer();
            // MoveSpeed is the buffered count including this tap, so the 1 s camera delay applies
            // from the third click within a second.
            float cameraMovementDelay = MoveSpeed > 2 ? 1f : 0.5f;
            CharacterManager.MoveCharacters(MovementDuration, cameraMovementDelay);
            LocationManager.MoveLocation(MovementDuration, cameraMovementDelay);
        }

        public IObservable<Unit> ScrollToMinigame() {
            CharacterManager.MoveCharactersToMinigame(1f, 0.5f);
            return LocationManager.MoveLocationToMinigame(1f);
        }

        public void StopCharacterMovement() {
            _isMoving = false;
            // With the buffer cleared, Update has nothing to expire, so the out-of-time narrator
            // line is not played. Setting MoveSpeed to 0 publishes level 0 if the speed was
            // nonzero.
            _clicksBuffer.Clear();
            MoveSpeed = 0;
            CharacterManager.MoveCharacters(0.1f, 0);
            AudioManager.StopLooped(Config.TrackScrollSoundSettings[TaskManager.SelectedTask.Track.ToString()]);
            _movementStopedSubject.OnNext(Unit.Default);
        }

        public void Pause() {
            LocationManager.PauseMovement();
        }

        private void Update() {
            UpdateClicksBuffer();
        }

        public void OnMinigameStarted() {
            DeveloperConsole.IsEditorMode = false;
            _gameUIController.ToggleComponentsVisibility(false, typeof(MoveButtonController), typeof(LevelProgressBar));
            _gameUIController.ToggleDirectionImage(false);
        }

        public void OnMinigameFinished() {
            StatisticManager.StartRun();
            _gameUIController.ToggleComponentsVisibility(true, typeof(MoveButtonController), typeof(LevelProgressBar));
            _gameUIController.ToggleDirectionImage(true);
            LocationManager.ResumeMovement();
            AudioManager.PlayMusic(TaskManager.CurrentMusicTrackName);
        }

        private void AddClickTimestampToBuffer() {
            if (_clicksBuffer.Count == 0) {
                // The looped track sound starts only on the first click of a burst, when the
                // buffer is empty; UpdateClicksBuffer or StopCharacterMovement stops it.
                AudioManager.PlayLooped(Config.TrackScrollSoundSettings[TaskManager.SelectedTask.Track.ToString()]);
            }
            _clicksBuffer.Enqueue(Time.realtimeSinceStartup);
            MoveSpeed = _clicksBuffer.Count;
        }

        private void UpdateClicksBuffer() {
            if (_clicksBuffer.Count > 0) {
                float currentTimeStamp = Time.realtimeSinceStartup;
                float minTimeStamp = _clicksBuffer.Peek();
                // Expires every timestamp older than ClickTimestampLifetime, updating MoveSpeed
                // per removal. For example, clicks at 10.0 and 10.6 with current time 11.2 drop
                // only the first.
                while (currentTimeStamp - minTimeStamp > ClickTimestampLifetime) {
                    _clicksBuffer.Dequeue();
                    MoveSpeed = _clicksBuffer.Count;
                    // Once the buffer is empty the loop breaks, because Peek on an empty queue
                    // would throw.
                    if (_clicksBuffer.Count < 1) {
                        AudioManager.StopLooped(Config.TrackScrollSoundSettings[TaskManager.SelectedTask.Track.ToString()]);
                        if (LocationManager.CanPlaySoundNarrator) {
                            string[] outOfTimeVoiceSettings = OutOfTimeVoiceID;
                            // Pre-increments the index and wraps to 0 past the last entry, so
                            // successive stalls cycle through the configured lines.
                            _outOfTimeVoiceTackNumber = ++_outOfTimeVoiceTackNumber > outOfTimeVoiceSettings.Length - 1 ? 0 : _outOfTimeVoiceTackNumber;
                            AudioManager.PlaySound(outOfTimeVoiceSettings[_outOfTimeVoiceTackNumber]);
                        }
                        break;
                    }
                    minTimeStamp = _clicksBuffer.Peek();
                }
            }
        }
    }
}
