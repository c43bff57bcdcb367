/*
 * Runs the main-menu map screen: a ring of map items on a container that rotates to bring one
 * location to the front, task buttons that start a level, and the end-of-game restart flow. The
 * [Initializer] methods gather child components into lists and dictionaries, and
 * OnComponentsInitialized then sets up the slots, the camera, the selection-effect render texture
 * and a chain of collection animation, rank window and completion check. Swipes, rotator buttons
 * and a chosen task all end in RotateTo, whose DOTween sequence fades the selection effect, turns
 * the container, and then updates the current item, saved track, pointers and background. A chosen
 * task leads through StartTask's camera zoom to character selection, whose play button loads the
 * game scene. Dispose frees the mask camera and render texture before the window is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CollectionManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.GameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LoadingManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Level;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Restart;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UserRatingManagement;
using UnityDI;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityEngine;
using UnityUi.Localization;
using UniRx;
using UnityObject = UnityEngine.Object;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection;
using DRARITEC.PatrolQuest.Utility.DeveloperConsole;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map
{
    [CanvasType(typeof(MainCameraCanvas), true)]
    [WindowType(SceneTypes.MainMenu)]
    public class MapWindow : AbstractWindow
    {
        /// <summary>
        /// StartTask tweens both cameras' field of view to this value. NormalFov is set at
        /// initialization and restored once the zoom has finished.
        /// </summary>
        private const float ZoomFov = 55;
        private const float NormalFov = 50;
        /// <summary>
        /// InitMapItem tweens the selection material's "_Amount" up to this value, and RotateTo
        /// tweens it back to 0 before turning.
        /// </summary>
        private const float ActivatedSelectionValue = .04f;
        [Dependency] public GameMain GameMain { private get; set; }
        [Dependency] public TasksContainer TasksContainer { private get; set; }
        [Dependency] public MediaPlayerWrapper MediaPlayerWrapper { private get; set; }
        [Dependency] public SceneManager SceneManager { private get; set; }
        [Dependency] public CharacterManager CharacterManager { private get; set; }
        [Dependency] public TasksManager TasksManager { private get; set; }
        [Dependency] public LoadingScreenManager LoadingScreenManager { private get; set; }
        [Dependency] public GlobalConfig GlobalConfig { private get; set; }
        [Dependency] public PersistentData SaveData { private get; set; }
        [Dependency] public CollectionManager CollectionManager { private get; set; }
        [Dependency] public DeveloperConsole DeveloperConsole { private get; set; }
        [Dependency] public StatisticManager StatisticManager { private get; set; }
        [Dependency] public FaderManager FaderManager { private get; set; }
        [Dependency] public UserRatingManager RatingManager { private get; set; }

        /// <summary>
        /// Besides storing the controller, the setter sets which menu buttons are visible and wires
        /// the collection and back buttons for this window.
        /// </summary>
        public override MainMenuUIController MainMenuUIController
        {
            set
            {
                base.MainMenuUIController = value;
                value.SetButtonsVisibility(false, typeof(MainMenuBuyButtonController));
                value.SetButtonsVisibility(true, typeof(MainMenuBackButtonController), typeof(MainMenuOptionsButtonController),
                    typeof(MainMenuCollectionButtonController));
                value.OnCollectionButtonClick.Subscribe(_ =>
                {
                    // Releases this instance's mask camera and texture. The MapWindow reopened
                    // when the collection closes creates its own in OnComponentsInitialized.
                    Dispose();
                    var collectionWindow = UIManager.ShowWindow<CollectionWindow>();
                    UIManager.CloseWindow(this);
                    collectionWindow.OnWindowClosing.Do(__ =>
                    {
                        UIManager.ShowWindow<MapWindow>();
                    }).Subscribe();
                });
                // The back-button subscription is registered only after one second and is tied to
                // this gameObject, so clicks in the first second are not handled here.
                Observable.Timer(TimeSpan.FromSeconds(1))
                     .Subscribe(onClose =>
                     {
                         value.OnBackButtonClick.Subscribe(_ =>
                         {
                             Application.Quit();
                         });
                     })
                     .AddTo(gameObject);
                // Kept in a local field as well, because RotateTo hides the play and buy buttons
                // through it.
                _mainMenuUIController = value;
            }
        }

        [SerializeField]
        private Transform _pivot;
        [SerializeField]
        private Transform _itemsContainer;
        [SerializeField]
        private CustomSpriteRenderer _mapItemSelectionFX;
        [SerializeField]
        private List<MapTask> _mapTaskButtons = new List<MapTask>();
        /// <summary>
        /// True from the start of RotateTo until its sequence completes. RotateDirection ignores
        /// input while it is set.
        /// </summary>
        private bool _isRotating;
        /// <summary>
        /// Set by RankButtonClickHandler for one second so that repeated clicks open only one
        /// RankWindow.
        /// </summary>
        private bool _lock;

        private MapTaskPointerController _taskButtonPointersController = new MapTaskPointerController();
        private List<MapItem> _mapItems = new List<MapItem>();
        private List<MapPointControllerManager> _mapPointerManagers = new List<MapPointControllerManager>();
        private Dictionary<MapItem, float> _itemsPosition = new Dictionary<MapItem, float>();
        /// <summary>
        /// Container yaw that brings each item to the front, from CalculateRotationAngle. It is
        /// also the sort key for _mapItems.
        /// </summary>
        private Dictionary<MapItem, float> _rotationAngles = new Dictionary<MapItem, float>();
        /// <summary>
        /// Keyed by LocationID. Every background starts inactive, and only the current location's
        /// one is switched on.
        /// </summary>
        private Dictionary<string, MapBackground> _mapBackgrounds = new Dictionary<string, MapBackground>();

        /// <summary>
        /// Screen-sized target of the mask camera. The same texture is handed to the selection
        /// effect.
        /// </summary>
        private RenderTexture _mapItemFXmask;

        private Camera _uiCamera;
        private Camera _mapItemSelectionFXcamera;

        private MapItem _currentItem;
        private Sequence _rotationSequence;

        private RankButtonController _rankButtonController;
        private MainMenuUIController _mainMenuUIController;
        private CollectionPanelController _collectionPanelController;

        public override void Awake()
        {
            base.Awake();
            // Refreshes the available task list that GetTasks reads when slots are set up.
            TasksManager.UpdateAvailableTasks();
            StatisticManager.SendScreen("MainMenu");
        }

        public override void OnComponentsInitialized()
        {
            _taskButtonPointersController.Init(_mapTaskButtons, _mapPointerManagers);
            // A chosen task is matched to the map item whose LocationID equals the task's Track
            // name. If that item is not current, the map first rotates to it and the wait starts
            // after the rotation; otherwise the wait of MapTimeToCameraAnimation starts at once.
            // Either path ends in StartTask.
            _taskButtonPointersController.TaskChosenObservable.Subscribe(task =>
            {
                var taskTrackID = task.CurrentTask.Track.ToString();
                var item = _mapItems.Find(x => x.LocationID == taskTrackID);
                if (item == null)
                {
                    Debug.LogError($"[MapWindow::OnComponentsInitialized] Failed to get map item for ID: {taskTrackID}");
                    return;
                }
                // Relies on _currentItem having been set by InitialiseSlots.
                if (taskTrackID != _currentItem.LocationID)
                {
                    RotateTo(item, () =>
                    {
                        Observable.Timer(TimeSpan.FromSeconds(GlobalConfig.MapTimeToCameraAnimation))
                             .DoOnCompleted(() =>
                             {
                                 StartTask(task);
                             })
                             .Subscribe();
                    });
                }
                else
                {
                    Observable.Timer(TimeSpan.FromSeconds(GlobalConfig.MapTimeToCameraAnimation))
                         .DoOnCompleted(() =>
                         {
                             StartTask(task);
                         })
                         .Subscribe();
                }
            });
            InitialiseSlots();
            _uiCamera = UIManager.GetCanvas<MainCameraCanvas>().Canvas.worldCamera;
            _uiCamera.fieldOfView = NormalFov;
            _mapItemFXmask = new RenderTexture(Screen.width, Screen.height, 0);
            _mapItemSelectionFXcamera = CreateMapItemSelectionFXCamera(_mapItemFXmask, _uiCamera);
            _mapItemSelectionFX.SetTexture(_mapItemFXmask);
            // Integer division gives the rank. For example, 7 collected items with
            // NewRankItemsAmount 3 gives 7 / 3 + 1 = 3, and 0 items gives rank 1.
            _rankButtonController.SetIcon(SaveData.Progress.CollectedItems.Count / GlobalConfig.NewRankItemsAmount + 1);
            // When the review dialog is shown, the method returns early. The collection panel is
            // then not initialized, so the rank window and the task completion check do not run on
            // this opening.
            if (SaveData.Progress.IsRatingRequestReady && SaveData.GetBool(RatingManager.RatingSaveKey, true))
            {
                RatingManager.ShowReviewDialog();
                return;
            }
            // Subscribed before the panel is initialized so that its animation-finished event is
            // observed. The rank window comes first, then the completion check.
            _collectionPanelController.ItemsAnimationFinishedObservable.Subscribe(_ =>
            {
                ShowRankWindow(CheckTasksCompleted);
            });
            _collectionPanelController.OnComponentsInitialized();
        }

        private void ShowRankWindow(Action nextStep)
        {
            // The rank window opens only for a newly reached rank while ranks remain. nextStep
            // runs when the window's closed stream completes, or runs immediately if no window is
            // shown.
            if (CollectionManager.IsNewRankReached && !SaveData.Progress.IsFullyRanked)
            {
                var rankWindow = UIManager.ShowWindow<RankWindow>();
                rankWindow.СlosedObservable
                    .DoOnCompleted(() => nextStep())
                    .Subscribe();
                return;
            }
            nextStep();
        }

        private void CheckTasksCompleted()
        {
            // All tasks count as done when the number of completed IDs equals the total number of
            // tasks.
            var isTasksCompleted = SaveData.Progress.TaskIdComplete.Count == TasksManager.Tasks.Length;
            // The delayed prompt sound plays only when tasks remain, no new rank was reached and
            // the first-time map flag is set. MapTaskClickHandler stops it.
            if (!isTasksCompleted && !CollectionManager.IsNewRankReached && SaveData.LevelProgress.IsFirstTimeMapStarted)
            {
                // play a sound
                Observable.Timer(TimeSpan.FromSeconds(.5f))
                     .DoOnCompleted(() =>
                     {
                         AudioManager.PlaySound("SD0064");
                     })
                     .Subscribe();
            }
            if (isTasksCompleted)
            {
                // Input stays blocked through the fade, the optional outro video and up to
                // ShowRestartWindow, which unblocks it.
                UIManager.BlockInteractivity(true);
                FaderManager.Show(() => FinishGameAndSetToRestart());
            }
        }

        /// <summary>
        /// Works out how many task buttons to switch on, finds the saved location, shows its
        /// background and sets up the task icons.
        /// </summary>
        private void InitialiseSlots()
        {
            var tasks = GetTasks();
            var taskNumber = SaveData.Progress.TaskIdComplete.Count;
            // Takes the smallest of completed+1, the button count and the remaining tasks. With 3
            // buttons and 10 tasks: 2 done gives min(3, min(3, 8)) = 3, and 9 done gives min(10,
            // min(3, 1)) = 1.
            var buttonsToDisable = Mathf.Min(taskNumber + 1, Mathf.Min(_mapTaskButtons.Count, TasksManager.Tasks.Length - taskNumber));

            // play a sound
            AudioManager.PlaySound("S0036");
            _taskButtonPointersController.ToggleButtons(true, buttonsToDisable);

            // The saved CurrentTrackType name must match an item's LocationID. If nothing matches,
            // an error is logged and the background, icons and rotation are left unset.
            _currentItem = _mapItems.Find(x => x.LocationID == SaveData.Progress.CurrentTrackType.ToString());
            if (_currentItem == null)
            {
                Debug.LogError($"[MapWindow::InitializeSlots] Saved map item was not found");
                return;
            }
            // Requires a MapBackground registered with the same LocationID.
            _mapBackgrounds[_currentItem.LocationID].gameObject.SetActive(true);

            // With no available tasks, every task button is switched off and no rotation is
            // started.
            if (tasks.Count == 0)
            {
                _taskButtonPointersController.ToggleButtons(false, _mapTaskButtons.Count);
                return;
            }
            _taskButtonPointersController.InitIcons(tasks);
            // The container is snapped to the target angle right after the sequence starts. The
            // rotate step therefore begins at its end value, while the sequence's completion still
            // runs InitMapItem, the save and the pointer checks with pointers activated.
            RotateTo(_currentItem);
            var angle = _rotationAngles[_currentItem];
            _itemsContainer.localRotation = Quaternion.Euler(0, angle, 0);
        }
        private void FinishGameAndSetToRestart()
        {
            // The outro video plays only once. Its flag is set before playback, so every later
            // completion goes straight to the restart popup.
            if (!SaveData.IsFinalVideoWatched)
            {
                FaderManager.Hide();
                AudioManager.StopMusic();
                SaveData.IsFinalVideoWatched = true;
                var videoname = Localization.Get("OUTRO_VIDEO_NAME");
                MediaPlayerWrapper.PlayMovie(videoname, OnFinalVideoEnded);
            }
            else
            {
                FaderManager.Hide();
                ShowRestartWindow();
            }
        }

        private void ShowRestartWindow()
        {
            UIManager.BlockInteractivity(false);
            var sound = "SD0065";
            AudioManager.PlaySound(sound);
            // When the popup's OK stream completes, this window closes, sound and music stop,
            // saved progress is reset and the intro movie starts a new run.
            UIManager.ShowWindow<RestartPopup>().PopupOkSubject.DoOnCompleted(() =>
            {
                StatisticManager.SendReturnGame();
                UIManager.CloseWindow(this);
                AudioManager.StopSound(sound);
                AudioManager.StopMusic();
                SaveData.ResetProgress();
                GameMain.PlayIntroMovie();
            }).Subscribe();
        }
        private void OnFinalVideoEnded()
        {
            // Fades out, unloads the video behind the fader, then fades back in to the restart
            // popup with music resumed.
            FaderManager.Show(() =>
            {
                MediaPlayerWrapper.UnloadVideo();
                FaderManager.Hide();
                ShowRestartWindow();
                AudioManager.PlayMusic();
            });
        }

        [ContextMenu("RotateRight")]
        private void RotateRight()
        {
            // Builds the items after the current one in ascending angle order, then wraps round to
            // those before it. With A,B,C,D and current B this gives C,D,A, and the first
            // available item is chosen. At least one other item must be available.
            var currentItemIndex = _mapItems.IndexOf(_currentItem);
            var nextItems = new List<MapItem>(_mapItems.Where(mapItem => _mapItems.IndexOf(mapItem) > currentItemIndex)).Concat(
                            _mapItems.Where(mapItem => _mapItems.IndexOf(mapItem) < currentItemIndex)); // list of next items in correct order

            RotateTo(nextItems.Where(item => item.IsAvailable).First());
        }

        [ContextMenu("RotateLeft")]
        private void RotateLeft()
        {
            // Takes the items before the current one in reverse order, then those after it, also
            // reversed. With A,B,C,D and current B this gives A,D,C.
            var currentItemIndex = _mapItems.IndexOf(_currentItem);
            var previousItems = new List<MapItem>(_mapItems.Where(mapItem => _mapItems.IndexOf(mapItem) < currentItemIndex).Reverse())
                                .Concat(_mapItems.Where(mapItem =>  _mapItems.IndexOf(mapItem) > currentItemIndex).Reverse()); // list of previous items in correct order

            RotateTo(previousItems.Where(item => item.IsAvailable).First());
        }

        private void RotateTo(MapItem mapItem, Action onCompleted = null)
        {
            _isRotating = true;
            _taskButtonPointersController.Rotate();
            _mainMenuUIController.SetButtonsVisibility(false, typeof(MainMenuPlayButtonController));
            _mainMenuUIController.SetButtonsVisibility(false, typeof(MainMenuBuyButtonController));
            var angle = _rotationAngles[mapItem];
            Debug.Log($"{mapItem.name} {angle}");
            // An earlier sequence is killed rather than completed, so its OnComplete does not run
            // and _currentItem keeps its old value.
            if (_rotationSequence != null)
                _rotationSequence.Kill();
            _rotationSequence = DOTween.Sequence();
            // Step one fades the selection effect's "_Amount" to 0 over 0.2 s. It is guarded in
            // case the material lacks that property, and then deselects the still-current old
            // item.
            _rotationSequence.Append(
                DOTween.To(
                    () =>
                        _mapItemSelectionFX.Material.HasProperty("_Amount") ?
                            _mapItemSelectionFX.Material.GetFloat("_Amount")
                            : 0,
                    value =>
                    {
                        if (_mapItemSelectionFX.Material.HasProperty("_Amount"))
                            _mapItemSelectionFX.Material.SetFloat("_Amount", value);
                    },
                    0,
                    0.2f)
                .OnComplete(() =>
                {
                    _currentItem.SetSelection(false);
                })
            );
            _rotationSequence.Append(_itemsContainer.DOLocalRotate(new Vector3(0, angle, 0), GlobalConfig.MapRotationTime));
            // Only after the turn does the target become current. Pointers are activated only when
            // no callback was given, so task-driven rotations leave them off. The location is then
            // saved and the background swapped.
            _rotationSequence.OnComplete(() =>
            {
                _isRotating = false;
                _currentItem = mapItem;
                InitMapItem(mapItem, onCompleted == null);
                _taskButtonPointersController.CheckMapTaskButtons(mapItem);
                SaveCurrentState(mapItem);
                SetBackground(mapItem.LocationID);
                onCompleted?.Invoke();
            });
        }

        private float CalculateRotationAngle(MapItem mapItem)
        {
            // Vector3.Angle gives an unsigned 0–180 value, and a positive cross-product y flips it
            // to 360 minus the angle. For example, 90° with a positive y becomes 270°, giving a
            // full 0–360 range for sorting.
            var angle = Vector3.Angle(_pivot.forward, mapItem.PivotForward);
            if (Vector3.Cross(_pivot.forward, mapItem.PivotForward).y > 0)
                angle = 360f - angle;
            return angle;
        }

        private void RotateDirection(SwipePanelController.SwipeDirection direction)
        {
            // Input is ignored during a rotation. A right swipe moves to the previous item and a
            // left swipe to the next one, and other directions do nothing.
            if (_isRotating)
                return;
            switch (direction)
            {
                case SwipePanelController.SwipeDirection.Right:
                    RotateLeft();
                    break;
                case SwipePanelController.SwipeDirection.Left:
                    RotateRight();
                    break;
            }
        }

        #region Initializers

        [Initializer]
        private void MapItemInitializer(MapItem mapItem)
        {
            // Re-sorting after every add keeps _mapItems in ascending angle order, which
            // RotateRight and RotateLeft depend on for their wrap-around order.
            mapItem.Init();
            _mapItems.Add(mapItem);
            _rotationAngles[mapItem] = CalculateRotationAngle(mapItem);
            _itemsPosition[mapItem] = mapItem.transform.localPosition.y;
            _mapItems = _mapItems.OrderBy(item => _rotationAngles[item]).ToList();
        }

        [Initializer]
        private void MapBackgroundInitializer(MapBackground mapBackground)
        {
            // A later background with the same LocationID replaces the earlier one in the
            // dictionary.
            _mapBackgrounds[mapBackground.LocationID] = mapBackground;
            mapBackground.gameObject.SetActive(false);
        }

        [Initializer]
        private void MapTaskButtonsInitializer(MapTask mapTask)
        {
            _mapTaskButtons.Add(mapTask);
        }

        [Initializer]
        private void MapPointerManagerInitializer(MapPointControllerManager controllerManager)
        {
            _mapPointerManagers.Add(controllerManager);
        }

        [Initializer]
        private void RankButtonInitializer(RankButtonController controller)
        {
            _rankButtonController = controller;
        }

        [Initializer]
        private void CollectionPanelInitializer(CollectionPanelController controller)
        {
            _collectionPanelController = controller;
            _collectionPanelController.OnItemShown.Do(itemID =>
            {
                Debug.LogFormat(AdditionalColorConsts.Orange, "[Collection Panel]    Item: {0} shown", itemID);
            })
            .DoOnCompleted(() =>
            {
                Debug.LogFormat(AdditionalColorConsts.Orange, "Unblock audio here!");
            }).Subscribe();
        }
        #endregion
        #region Handlers

        [Handler]
        private void RankButtonClickHandler(RankButtonController controller)
        {
            if (_lock)
                return;
            // Clicks are ignored until the one-second timer clears the lock. The timer is disposed
            // with the gameObject.
            _lock = true;
            Observable.Timer(TimeSpan.FromSeconds(1))
                 .Subscribe(_ =>
                 {
                     _lock = false;
                 })
                 .AddTo(gameObject);
            UIManager.ShowWindow<RankWindow>();
        }

        [Handler]
        private void MapSwipeHandler(MapSwipeController swipeController)
        {
            RotateDirection(swipeController.Swipe);
        }

        [Handler]
        private void MapButtonRotatorHandler(MapButtonRotator rotator)
        {
            RotateDirection(rotator.Direction);
        }

        [Handler]
        private void HandleMapPointerManager(MapPointControllerManager controllerManager)
        {
            // Any pointer-manager event makes every task button interactive again.
            _mapTaskButtons.ForEach(x => { x.ToggleInteractibility(true); });
        }

        [Handler]
        private void MapTaskClickHandler(MapTask mapTask)
        {
            // Task clicks are ignored while the developer console is visible.
            if (DeveloperConsole.Visible)
            {
                return;
            }
            AudioManager.StopSound("SD0064");
            // The click sound is looked up in the config by the task's Track name, so each track
            // needs an entry.
            AudioManager.PlaySound(GlobalConfig.TaskButtonSoundSettings[mapTask.CurrentTask.Track.ToString()]);
            TasksManager.SelectTask(mapTask.CurrentTask.ConvertToTaskTemplate());
            mapTask.ActivateTask(false);
        }

        private void StartTask(MapTask task)
        {
            // Zooms both cameras together so the mask stays aligned with the view, waits, resets
            // both to NormalFov and opens character selection for the current location.
            DOTween.To(
                    () => _uiCamera.fieldOfView,
                    (value) =>
                    {
                        _uiCamera.fieldOfView = value;
                        _mapItemSelectionFXcamera.fieldOfView = value;
                    },
                    ZoomFov,
                    GlobalConfig.MapCameraAnimationTime)
                .OnComplete(() =>
                {
                    Observable.Timer(TimeSpan.FromSeconds(GlobalConfig.MapTimeToCharacterSelectionWindow))
                         .DoOnCompleted(() =>
                         {
                             _uiCamera.fieldOfView = NormalFov;
                             _mapItemSelectionFXcamera.fieldOfView = NormalFov;
                             OpenCharacterSelectionWindow(_currentItem.LocationID);
                         })
                         .Subscribe();
                });
        }

        private void SetBackground(string locationId)
        {
            // Exactly one background is expected to be active. A transparent copy of its colour is
            // built first as the fade target.
            var currentActive = _mapBackgrounds.Values.First(obj => obj.gameObject.activeInHierarchy);
            var lastBackground = currentActive.GetComponent<UnityEngine.UI.Image>();
            var color = new Color();
            color = lastBackground.color;
            color.a = 0;
            if (currentActive == _mapBackgrounds[locationId])
                return;

            if (_mapBackgrounds.ContainsKey(locationId))
            {
                var newBackground = _mapBackgrounds[locationId].GetComponent<UnityEngine.UI.Image>();
                // The new background starts transparent and fades to white. The old one fades out,
                // is deactivated and is reset to white so it is opaque the next time it is shown.
                newBackground.color = color;
                _mapBackgrounds[locationId].gameObject.SetActive(true);
                newBackground.DOColor(Color.white, GlobalConfig.MapBackgroundAnimationTime).OnComplete(() =>
                {
                    newBackground.color = Color.white;
                });
            }
            lastBackground.DOColor(color, GlobalConfig.MapBackgroundAnimationTime).OnComplete(() =>
            {
                currentActive.gameObject.SetActive(false);
                lastBackground.color = Color.white;
            });
        }

        public void OpenCharacterSelectionWindow(string locationID)
        {
            // Frees the mask resources and closes the map before showing character selection. If
            // no window is returned, the method stops there.
            Dispose();
            UIManager.CloseWindow<MapWindow>();
            CharacterManager.ClearLocationSelectedCharacters();
            var window = UIManager.ShowWindow<CharacterSelectionWindow>();
            if (window == null)
                return;
            window.PlayButtonClick.Subscribe(_ =>
            {
                LoadingScreenManager.ShowLoadingScreen();
                LoadLevel(locationID);
            });
        }

        private void LoadLevel(string locationID)
        {
            StatisticManager.StartLoadRoadTimer(locationID);
            Debug.LogFormat(AdditionalColorConsts.NaturalUmbra, "[Loading Level] Location: {0}, Task/LevelID: {1}", locationID,
                TasksManager.SelectedTask.LevelID);
            // Once the scene-load stream completes, the GameManager is resolved from the new
            // scene's bindings and given the location to load.
            SceneManager.LoadGameScene()
                .DoOnCompleted(() =>
                {
                    var gameManager = global::UnityDI.SceneObjectBinding.ExtendedSceneObject.Builder.Resolve<GameManager>();
                    gameManager.LoadLocation(locationID);
                })
                .Subscribe();
        }

        private void InitMapItem(MapItem mapItem, bool activatePointers)
        {
            // Places the selection effect just in front at z 0.01, marks the item selected and
            // fades "_Amount" up to ActivatedSelectionValue over 0.2 s.
            _taskButtonPointersController.SetNewLocation(mapItem.LocationID, activatePointers);
            _mapItemSelectionFX.transform.localPosition = new Vector3(0f, 0f, 0.01f);
            mapItem.SetSelection(true);
            DOTween.To(
                    () =>
                        _mapItemSelectionFX.Material.HasProperty("_Amount") ?
                            _mapItemSelectionFX.Material.GetFloat("_Amount")
                            : 0,
                    value =>
                    {
                        if (_mapItemSelectionFX.Material.HasProperty("_Amount"))
                            _mapItemSelectionFX.Material.SetFloat("_Amount", value);
                    },
                    ActivatedSelectionValue,
                    0.2f);
        }

        private List<TaskSettingsContainer> GetTasks()
        {
            var tasks = new List<TaskSettingsContainer>();
            // Returns at most the first three available tasks. With five available tasks three are
            // returned, and with two available tasks both are returned.
            for (var i = 0; i < 3; i++)
            {
                if (TasksManager.AvailableTasks.Length <= i)
                    break;
                tasks.Add(TasksManager.AvailableTasks[i]);
            }
            return tasks;
        }

        #endregion
        #region Save Progress

        private void SaveCurrentState(MapItem item)
        {
            // LocationID must be the name of a LocationTypes member, or Enum.Parse throws before
            // the progress is saved.
            SaveData.Progress.CurrentTrackType = (LocationTypes)Enum.Parse(typeof(LocationTypes), item.LocationID);
            SaveData.SaveProgress();
        }

        #endregion

        // create a mask 
        private Camera CreateMapItemSelectionFXCamera(RenderTexture maskRT, Camera currentCamera)
        {
            // The camera renders only layer 11 into the mask texture, drawn at depth 1. It copies
            // the UI camera's projection, field of view and position, uses identity rotation and
            // clears to a solid colour.
            var newCameraGO = new GameObject("MaskCamera");
            var maskCamera = newCameraGO.AddComponent<Camera>();
            maskCamera.tag = "Untagged";
            maskCamera.cullingMask = 1 << 11;
            maskCamera.depth = 1;
            maskCamera.targetTexture = maskRT;
            maskCamera.orthographic = currentCamera.orthographic;
            maskCamera.fieldOfView = currentCamera.fieldOfView;
            maskCamera.clearFlags = CameraClearFlags.SolidColor;
            newCameraGO.transform.position = currentCamera.transform.position;
            newCameraGO.transform.rotation = Quaternion.identity;
            return maskCamera;
        }

        private void Dispose()
        {
            // Destroys the mask camera and releases the render texture. It runs on each exit path
            // from this window.
            UnityObject.Destroy(_mapItemSelectionFXcamera.gameObject);
            _mapItemFXmask.DiscardContents();
            _mapItemFXmask.Release();
        }
    }
}
