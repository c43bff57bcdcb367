/*
 * Tracks the selected task's progress through its minigames, decides which tasks are unlocked,
 * rotates music tracks and runs the end-of-task victory sequence. SelectTask stores a task and
 * clears per-task state. CompleteMinigame is called after each minigame: it counts completions,
 * raises difficulty on slow completions and sets IsTaskCompleted when the count reaches the
 * current stage target. ShowVictory then chains observables that show the victory and collection
 * windows, reload the main menu, optionally show a banner and open the map and market windows.
 * Subscribing that chain records the completion and rebuilds AvailableTasks.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CollectionManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.GameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LoadingManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection.Game;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Market;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UserRatingManagement;
using UniRx;
using UnityDI;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

namespace DRARITEC.PatrolQuest.Assets.Scripts.PlayerData {
    public class TasksManager {
        [Dependency]
        public AudioManager AudioManager { private get; set; }

        [Dependency]
        public CharacterManager CharacterManager { private get; set; }

        [Dependency]
        public PersistentData PersistentData { private get; set; }

        [Dependency]
        public TasksContainer TasksContainer { private get; set; }

        [Dependency]
        public UIManager UIManager { private get; set; }

        [Dependency]
        public SceneManager SceneManager { private get; set; }

        [Dependency]
        public LoadingScreenManager LoadingScreenManager { private get; set; }

        [Dependency]
        public CollectionManager CollectionManager { private get; set; }

        [Dependency]
        public GlobalConfig GlobalConfig { private get; set; }

        [Dependency]
        public BannerManager BannerManager { private get; set; }

        [Dependency]
        public StatisticManager StatisticManager { private get; set; }

        [Dependency]
        public MediaPlayerWrapper MediaPlayerWrapper { private get; set; }

        [Dependency]
        public FaderManager FaderManager { private get; set; }

        [Dependency]
        public UserRatingManager RatingManager { private get; set; }

        /// <summary>
        /// Rebuilt only by UpdateAvailableTasks, which CompleteCurrentTask and
        /// DebugCompleteAllLevels also call; it stays null until one of these runs.
        /// </summary>
        public TaskSettingsContainer[] AvailableTasks;

        /// <summary>
        /// Rises only on slow completions in CompleteMinigame and feeds CurrentDifficultyLevel; it
        /// is zeroed by ResetTaskVariable.
        /// </summary>
        private int _failedMinigamesCount;
        /// <summary>
        /// Written only by the GetMusicName getter, so it holds the last track that getter chose.
        /// </summary>
        private string _currentMusicTrackName;
        /// <summary>
        /// Becomes true once any minigame of the task completes slowly, and is passed to the
        /// level-time statistic in ShowVictory.
        /// </summary>
        private bool _isSlowlyLevel;

        public TaskSettingsContainer[] Tasks {
            get { return TasksContainer.TaskSettingsContainers; }
        }

        public TaskTemplate SelectedTask { get; private set; }

        /// <summary>
        /// The last valid index into StageCount; for example StageCount {5, 7, 9} gives 2.
        /// </summary>
        public int MaxDifficultyLevel {
            get { return SelectedTask.StageCount.Length - 1; }
        }

        public int MinigameCompletedCount { get; private set; }

        public int MinigameComplicationIndex { get; private set; }

        public bool IsTaskCompleted { get; private set; }

        public bool StopGame { get; private set; } = false;

        public bool IsBossTask {
            get { return SelectedTask.Type == TaskType.BossBattle; }
        }

        /// <summary>
        /// Each slow completion raises this by one, up to MaxDifficultyLevel; with three stages,
        /// five slow completions still give 2.
        /// </summary>
        public int CurrentDifficultyLevel {
            get { return ClampDifficultyLevel(_failedMinigamesCount); }
        }

        public string CurrentMusicTrackName {
            get { return _currentMusicTrackName; }
        }

        /// <summary>
        /// Each read advances and saves the stored track index, so it must be read once per track
        /// change. It wraps to 0 past the end: with 3 tracks a stored 2 gives 2 + 1 &lt;= 2 false,
        /// so 0; a stored 0 gives 1.
        /// </summary>
        public string GetMusicName {
            get {
                var taskType = SelectedTask.Type;
                var availableMusicTracks = GlobalConfig.TrackMusicSettings[taskType];
                var lastTrackId = PersistentData.GetLastTrackId(taskType);
                var nextTrackId = lastTrackId + 1 <= availableMusicTracks.Length - 1 ? lastTrackId + 1 : 0;
                PersistentData.SetLastTrackId(taskType, nextTrackId);
                _currentMusicTrackName = availableMusicTracks[nextTrackId];
                return _currentMusicTrackName;
            }
        }

        /// <summary>
        /// Uses the final timeout once the completed count reaches Tasks.Length. ShowVictory
        /// records the current task before this is read, so finishing the last task takes the final
        /// value.
        /// </summary>
        public TimeSpan VictoryWindowCloseTimeout {
            get {
                var seconds = PersistentData.Progress.TaskIdComplete.Count < Tasks.Length
                    ? GlobalConfig.CollectionSettings.VictoryWindowCloseTimeout
                    : GlobalConfig.CollectionSettings.FinalVictoryWindowCloseTimeout;
                return TimeSpan.FromSeconds(seconds);
            }
        }

        public TimeSpan CollectionWindowCloseTimeout {
            get { return TimeSpan.FromSeconds(GlobalConfig.CollectionSettings.CollectionWindowCloseTimeout); }
        }

        /// <summary>
        /// Builds a temporary Place task with one girl and three stages of 99 minigames. It
        /// deselects every character except Default, then selects only the given one before loading
        /// the location.
        /// </summary>
        public void StartTestTask(CharacterTypes type, LocationTypes track, bool isMagicTask) {
            var task = new TaskTemplate();
            task.Characters = new[] {type};
            task.IsMagicTask = isMagicTask;
            task.GirlCount = 1;
            task.Type = TaskType.Place;
            task.StageCount = new[] {99, 99, 99};
            task.Track = track;
            foreach (CharacterTypes character in Enum.GetValues(typeof(CharacterTypes))) {
                if (character != CharacterTypes.Default) {
                    CharacterManager.SelectCharacterForLocation(character, false);
                }
            }

            CharacterManager.SelectCharacterForLocation(type, true);
            SelectedTask = task;
            LoadTestScene(track);
        }

        private void LoadTestScene(LocationTypes track) {
            // GameManager is resolved only in DoOnCompleted, after the game scene load sequence
            // ends; Subscribe is what starts the load.
            SceneManager.LoadGameScene()
                .DoOnCompleted(
                    () => {
                        var gameManager = global::UnityDI.SceneObjectBinding.ExtendedSceneObject.Builder.Resolve<GameManager>();
                        gameManager.LoadLocation(track.ToString());
                    }
                ).Subscribe();
        }

        public int CollectedItemsCount { get; private set; }

        public void ShowFinalMinigameWindow() {
            Debug.Log("ShowFinalMinigame window");
        }

        /// <summary>
        /// Along with the counters, this drops every subscriber of OnCollectedItems,
        /// OnCreateMinigame and OnEndMinigame, so listeners must subscribe again after each
        /// SelectTask. OnChaseProgres is left as it is.
        /// </summary>
        public void ResetTaskVariable() {
            MinigameCompletedCount = 0;
            MinigameComplicationIndex = 0;
            IsTaskCompleted = false;
            StopGame = false;
            OnCollectedItems = null;
            CollectedItemsCount = 0;
            OnCreateMinigame = null;
            OnEndMinigame = null;
            _failedMinigamesCount = 0;
            _isSlowlyLevel = false;
        }

        /// <summary>
        /// Raises the count and reports the new total to OnCollectedItems subscribers.
        /// </summary>
        private void CollectedItems() {
            CollectedItemsCount++;
            OnCollectedItems?.Invoke(CollectedItemsCount);
        }

        public Action<int> OnCollectedItems;

        public Action OnCreateMinigame;
        public Action OnEndMinigame;
        public Action<float> OnChaseProgres;

        private void UpdateCollection() {
            // Stops once the count is above 4, so at most five items are collected per task.
            if (CollectedItemsCount > 4) {
                return;
            }

            CollectedItems();
        }

        /// <summary>
        /// Order matters: OnEndMinigame fires even when the task is already complete, and the stage
        /// index advances only after the completion test. Example with StageCount {3, 5, 7}: three
        /// normal completions finish at 3 == StageCount[0]. If the second one is slow, the index
        /// moves to 1 and the task finishes at the fifth completion.
        /// </summary>
        public void CompleteMinigame(bool isSlowly = false) {
            if (isSlowly) {
                _isSlowlyLevel = true;
                _failedMinigamesCount++;
            }

            OnEndMinigame?.Invoke();
            if (IsTaskCompleted) {
                return;
            }


            MinigameCompletedCount++;

            // Collection tasks gain an item from the third completed minigame onward.
            if (MinigameCompletedCount > 2 && SelectedTask.Type == TaskType.Collection) {
                UpdateCollection();
            }
            Debug.Log($"Completed {MinigameCompletedCount} minigame  Slowly {isSlowly}");
            // The increment at the end can push the index to StageCount.Length; this clamp keeps
            // the next lookup in range.
            if (MinigameComplicationIndex > SelectedTask.StageCount.Length - 1) {
                MinigameComplicationIndex = SelectedTask.StageCount.Length - 1;
            }

            if (MinigameCompletedCount == SelectedTask.StageCount[MinigameComplicationIndex]) {
                IsTaskCompleted = true;
                Debug.Log($"Task Completed");
            }

            if (!isSlowly) {
                return;
            }

            if (MinigameComplicationIndex != SelectedTask.StageCount.Length) {
                MinigameComplicationIndex++;
            }
        }

        /// <summary>
        /// A task is available when its TaskCountUnlock is at most the completed count and it is
        /// not itself complete, ordered by LevelID. With 2 completed, tasks needing 0 and 2 qualify
        /// and one needing 3 does not.
        /// </summary>
        public void UpdateAvailableTasks() {
            var completedTasksAmount = PersistentData.Progress.TaskIdComplete.Count;
            AvailableTasks = Tasks
                .Where(task => task.TaskCountUnlock <= completedTasksAmount)
                .Where(task => !PersistentData.IsTaskComplete(task.LevelID))
                .OrderBy(task => task.LevelID)
                .ToArray();
        }

        /// <summary>
        /// Resets after assigning, so the previous task's counters and event subscribers never
        /// carry over.
        /// </summary>
        public void SelectTask(TaskTemplate task) {
            SelectedTask = task;
            ResetTaskVariable();
        }

        /// <summary>
        /// Both checks read the count before this task is added: the sound plays only for the very
        /// first completion, and the rating flag is set when the prior count equals
        /// RatingRequestLevelID.
        /// </summary>
        private void CompleteCurrentTask() {
            if (PersistentData.Progress.TaskIdComplete.Count == 0) {
                AudioManager.PlaySound("SD0063");
            }

            if (PersistentData.Progress.TaskIdComplete.Count == GlobalConfig.RatingRequestLevelID) {
                PersistentData.SetValue(RatingManager.RatingSaveKey, true);
                PersistentData.Progress.IsRatingRequestReady = true;
            }

            if (PersistentData.IsFirstStart) {
                PersistentData.IsFirstStart = true;
            }

            PersistentData.SetTaskComplete(SelectedTask.LevelID);
            UpdateAvailableTasks();
            Debug.LogFormat(AdditionalColorConsts.NaturalUmbra, "[Completed Level] Location: {0}, Task/LevelID: {1}",
                            SelectedTask.Track.ToString(), SelectedTask.LevelID);
        }

        /// <summary>
        /// Marks IDs 1 through 43 as complete, replacing any saved progress.
        /// </summary>
        public void DebugCompleteAllLevels() {
            PersistentData.Progress.TaskIdComplete.Clear();
            for (var i = 1; i < 44; i++) {
                PersistentData.Progress.TaskIdComplete.Add(i);
            }

            UpdateAvailableTasks();
        }

        /// <summary>
        /// With pre-defined minigames only difficulty 0 gets their count and every other level
        /// yields 0; that test uses the unclamped argument. Otherwise the stage count at the
        /// clamped level is used, so a level of 7 with three stages reads StageCount[2].
        /// </summary>
        public int GetDifficultyGamesCount(int difficultyLevel) {
            var clampedDifficultyLevel = ClampDifficultyLevel(difficultyLevel);
            var gamesCount = 0;
            if (SelectedTask.HasPreDefinedMinigames) {
                if (difficultyLevel == 0)
                    gamesCount = SelectedTask.PreDefinedMinigames.Count;

                Debug.LogFormat(Color.yellow, "Task has pre-defined minigames. {0} for difficulty {1}", gamesCount,
                                difficultyLevel);
            }
            else {
                gamesCount = SelectedTask.StageCount[clampedDifficultyLevel];
            }

            return gamesCount;
        }

        /// <summary>
        /// Stops music, sets StopGame and sends the statistics first. Then it runs in sequence:
        /// victory window, game collection window, main menu load, and finally banner, menu
        /// collection window, map and market, with the loading screen hidden when that last group
        /// starts.
        /// </summary>
        public void ShowVictory() {
            AudioManager.StopMusic();
            StopGame = true;
            StatisticManager.SendLevelTime(SelectedTask.Track.ToString(), _isSlowlyLevel);
            StatisticManager.SendEndRoad(true, SelectedTask.Track.ToString());
            StatisticManager.SendEndTask(true, SelectedTask.LevelID.ToString());
            var majorCollectionItemID = SelectedTask.MajorCollectionItem;
            var showGameCollectionWindow = !string.IsNullOrEmpty(majorCollectionItemID);
            // The menu window also needs the item to count as a major collection item for
            // CollectionManager.
            var showMenuCollectionWindow = showGameCollectionWindow &&
                                           CollectionManager.IsMajorCollectionItem(majorCollectionItemID);
            ShowVictoryWindow()
                .Concat(
                    ShowGameCollectionWindowIfNecesary(() => showGameCollectionWindow, majorCollectionItemID),
                    LoadMainMenu(),
                    ShowBannerIfNecessary(CanShowBanner)
                        .Concat(
                            ShowMenuCollectionWindowIfNecessary(() => showMenuCollectionWindow)
                                .Do(
                                    _ => {
                                        UIManager.ShowWindow<MapWindow>();
                                        UIManager.ShowWindow<MarketWindow>();
                                    }
                                )
                        )
                        .DoOnSubscribe(() => { LoadingScreenManager.HideLoadingScreen(); })
                )
                .DoOnSubscribe(
                    () => {
                        // Runs on subscription, before the victory window appears. The count this
                        // adds is therefore already in place when VictoryWindowCloseTimeout and
                        // CanShowBanner are read later.
                        CompleteCurrentTask();
                        if (PersistentData.Progress.TaskIdComplete.Count == Tasks.Length) {
                            AudioManager.PlaySound("SD0065");
                        }
                    }
                )
                .Subscribe();
        }

        /// <summary>
        /// Returns item IDs keyed by the minigame position where they are awarded. Positions run
        /// from 3 to the difficulty-0 game count. With 6 games that gives positions 3, 4, 5, 6, and
        /// two items land on two shuffled positions. More items than positions logs an error and
        /// returns an empty map.
        /// </summary>
        public Dictionary<int, string> GetRandomRewards() {
            var rewards = new Dictionary<int, string>();
            var collectionItems = SelectedTask.TargetCollectionItems;

            if (collectionItems != null && collectionItems.Count > 0) {
                var itemsCount = collectionItems.Count;
                var firstCollectionDifficultyLevel = 3;
                var lastCollectionDifficultyLevel = GetDifficultyGamesCount(0);

                var itemsPositions = Enumerable.Range(firstCollectionDifficultyLevel,
                                                      lastCollectionDifficultyLevel - firstCollectionDifficultyLevel +
                                                      1);

                if (itemsCount <= itemsPositions.Count()) {
                    var shuffleItemsPositions = CollectionsGenericExtentoins.Shuffle(itemsPositions).Take(itemsCount);
                    var i = 0;
                    foreach (var shuffleItemsPosition in shuffleItemsPositions) {
                        rewards[shuffleItemsPosition] = collectionItems[i];
                        i++;
                    }
                }
                else {
                    Debug.LogError("Could not generate rewards!");
                }
            }
            else {
                Debug.LogWarning("No rewards for level!");
            }

            return rewards;
        }

        /// <summary>
        /// True when the current difficulty has reached at least the given level, e.g. level 1 at
        /// difficulty 2.
        /// </summary>
        public bool IsDifficultyLevel(int levelToCheck) {
            return CurrentDifficultyLevel >= levelToCheck;
        }

        private int ClampDifficultyLevel(int difficultyLevelUnclamped) {
            return Mathf.Clamp(difficultyLevelUnclamped, 0, MaxDifficultyLevel);
        }

        /// <summary>
        /// A window that tests false errors the whole chain. Otherwise the first animation-finished
        /// signal is followed by a delay. That timer is built inside Observable.Create, so its
        /// timeout is read only after the animation ends.
        /// </summary>
        private IObservable<Unit> ShowVictoryWindow() {
            return Observable.Return(UIManager.ShowWindow<VictoryWindow>())
                .SelectMany(
                    window =>
                        !window
                            ? Observable.Throw<Unit>(new Exception("Could not show VictoryWindow"))
                            : window.AnimationFinihsedObservable.First()
                ).Concat(
                    Observable.Create<Unit>(
                        observer =>
                            Observable.Timer(VictoryWindowCloseTimeout)
                                .AsUnitObservable()
                                .Subscribe(observer)
                    )
                );
        }

        /// <summary>
        /// The condition is evaluated at subscription, not when the chain is built.
        /// </summary>
        private IObservable<Unit> ShowGameCollectionWindowIfNecesary(
            Func<bool> showGameCollectionWindow, string majorCollectionItemID) {
            return Observable.Create<Unit>(
                observer => {
                    if (!showGameCollectionWindow.Invoke()) {
                        return Observable.ReturnUnit().Subscribe(observer);
                    }

                    // Wait when player view item before we close window
                    return UIManager.ShowWindow<GameCollectionWindow>().ShowItem(majorCollectionItemID)
                        .DoOnSubscribe(() => { CollectionManager.AddItemToCollection(majorCollectionItemID); })
                        .Subscribe(observer);
                }
            );
        }

        /// <summary>
        /// The loading screen is shown before the load starts. LastOrDefault passes on a single
        /// value once the scene sequence ends.
        /// </summary>
        private IObservable<Unit> LoadMainMenu() {
            return Observable.Create<Unit>(
                observer => {
                    LoadingScreenManager.ShowLoadingScreen();

                    return SceneManager.LoadMainMenuScene().LastOrDefault().Subscribe(observer);
                }
            );
        }

        /// <summary>
        /// The banner sequence runs and is observed on the main thread, and the step finishes only
        /// when it ends.
        /// </summary>
        private IObservable<Unit> ShowBannerIfNecessary(Func<bool> showBanner) {
            return Observable.Create<Unit>(
                observer => {
                    if (!showBanner.Invoke()) {
                        return Observable.ReturnUnit().Subscribe(observer);
                    }

                    return BannerManager.Show()
                        .LastOrDefault()
                        .SubscribeOnMainThread()
                        .ObserveOnMainThread()
                        .Subscribe(observer);
                }
            );
        }

        /// <summary>
        /// The step ends at the first of two signals: the window closing, or an item shown plus
        /// CollectionWindowCloseTimeout. The second path closes the window itself.
        /// </summary>
        private IObservable<Unit> ShowMenuCollectionWindowIfNecessary(Func<bool> showMenuCollectionWindow) {
            return Observable.Create<Unit>(
                observer => {
                    if (!showMenuCollectionWindow.Invoke()) {
                        return Observable.ReturnUnit().Subscribe(observer);
                    }

                    var window = UIManager.ShowWindow<CollectionWindow>();
                    return window.OnWindowClosing
                        .Merge(
                            window.OnItemShown
                                .ContinueWith(Observable.Timer(CollectionWindowCloseTimeout))
                                .AsUnitObservable()
                                .LastOrDefault()
                                .DoOnCompleted(() => { UIManager.CloseWindow<CollectionWindow>(); })
                        )
                        .First()
                        .Subscribe(observer);
                }
            );
        }

        /// <summary>
        /// Evaluated only at subscription, after the current task is recorded. It needs a LevelID
        /// other than 1, some tasks still open and a completed count divisible by 4. For example, 8
        /// of 40 done on level 9 shows a banner, while 9 done does not.
        /// </summary>
        private bool CanShowBanner() {
            var taskNotZero = SelectedTask.LevelID != 1;
            var tasksNotCompleted =
                PersistentData.Progress.TaskIdComplete.Count < Tasks.Length;
            return taskNotZero && tasksNotCompleted && PersistentData.Progress.TaskIdComplete.Count % 4 == 0;
        }
    }
}
