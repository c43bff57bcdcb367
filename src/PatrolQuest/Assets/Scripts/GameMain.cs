/*
 * Boots the game from a persistent object. Awake applies frame-rate and sleep settings, fills the
 * dependency container with config instances, singletons, manager prefabs, factory providers and
 * scene-object bindings, then injects this object's own dependency properties from that container.
 * After injection it starts statistics, analytics and in-app purchase setup and plays a logo
 * movie. When the logo ends, the main menu scene loads, followed by a localized intro movie. Once
 * the intro finishes behind a fade, a first launch selects the level-1 task and loads the game
 * scene straight away, while later launches open the map and market windows.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Controllers.ChaseController;
using DRARITEC.PatrolQuest.Log;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AnalyticsManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Factories;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CollectionManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.GameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LoadingManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Factories;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.ResourceManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection.Game;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Level;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Market;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ParentalControl;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Restart;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.StartMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Tutorial;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.WinLabel;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Factories;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UserRatingManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.IAPs;
using DRARITEC.PatrolQuest.Assets.Scripts.UnityDI.CustomProviders;
using DRARITEC.PatrolQuest.Utility.DeveloperConsole;
using System.Linq;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityUi.Localization;
using UniRx;
using System;

namespace DRARITEC.PatrolQuest.Assets.Scripts
{
    /// <summary>
    /// Lives on a GameObject kept across scene loads, so the container, providers and startup
    /// callbacks it owns stay valid after the main menu and game scenes replace the startup scene.
    /// </summary>
    public class GameMain : MonoBehaviour
    {
        #region Serialized Fields

        /// <summary>
        /// Prefabs and config assets assigned in the Inspector. SetupContainer hands the managers
        /// to the container as prefabs and registers the configs as ready instances.
        /// </summary>
        [SerializeField]
        private LogoManager _logoManagerPrefab;
        [SerializeField]
        private LoadingScreenManager _loadingScreenManagerPrefab;
        [SerializeField]
        private GameManager _gameManagerPrefab;
        [SerializeField]
        private LocationManager _locationManagerPrefab;
        [SerializeField]
        private CharacterManager _characterManagerPrefab;
        [SerializeField]
        private MinigameManager _minigameManagerPrefab;
        [SerializeField]
        private UIManager _uiManagerPrefab;
        [SerializeField]
        private GAManager _gaManagerPrefab;
        [SerializeField]
        private AudioManager _anudioManagerPrefab;
        [SerializeField]
        private DeveloperConsole _developerConsolePrefab;
        [SerializeField]
        private ChaseController _chaseControllerPrefab;
        /// <summary>
        /// Read directly in Awake for the frame rate, because the injected GlobalConfig property is
        /// still unset at that point.
        /// </summary>
        [SerializeField]
        private GlobalConfig _globalConfig;
        [SerializeField]
        private TasksContainer _tasksContainer;
        [SerializeField]
        private IAPConfig _iapConfig;
        [SerializeField]
        private BannerManager _bannerManager;
        [SerializeField]
        private MediaPlayerWrapper _mediaPlayerWrapper;
        [SerializeField]
        private UserRatingManager _userRatingManagerPrefab;
        [SerializeField]
        private FaderManager _faderMananger;
        [SerializeField]
        private StatisticManager _statisticManagerWrapper;
        #endregion

        #region Private fields

        /// <summary>
        /// Created with the object so that SetupContainer can fill it in Awake. The same builder
        /// then injects this object's dependency properties through BuildUp.
        /// </summary>
        private ExtendedSceneObjectBuilder _container = new ExtendedSceneObjectBuilder();

        /// <summary>
        /// Built by SetupProviders and registered in SetupContainer, so both must exist before
        /// SetupContainer runs. Each one gathers several factory types under one interface.
        /// </summary>
        private MultiInjectionProvider<IMinigameFactory> _minigameFactoriesProvider;
        private MultiInjectionProvider<IWindowFactory> _windowFactoriesProvider;
        #endregion

        #region Dependencies

        /// <summary>
        /// Each property below is filled by BuildUp in Awake from the registrations in
        /// SetupContainer and is unset before that. The getters are private (protected for
        /// TasksManager), so only this class reads them, while the public setters let the container
        /// assign them.
        /// </summary>
        [Dependency]
        public LoadingScreenManager LoadingScreenManager { private get; set; }

        [Dependency]
        public SceneManager SceneManager { private get; set; }

        [Dependency]
        public CharacterManager CharacterManager { private get; set; }

        [Dependency]
        public TasksContainer TasksContainer { private get; set; }
        [Dependency]
        public TasksManager TasksManager { protected get; set; }
        [Dependency]
        public GlobalConfig GlobalConfig { private get; set; }
        [Dependency]
        public IAPConfig IAPConfig { private get; set; }
        [Dependency]
        public ILogHandler LogHandler { private get; set; }
        [Dependency]
        public DeveloperConsole DeveloperConsole { private get; set; }
        [Dependency]
        public PersistentData PersistentData { private get; set; }
        [Dependency]
        public UIManager UIManager { private get; set; }
        [Dependency]
        public GAManager GAManager { private get; set; }
        [Dependency]
        public BannerManager BannerManager { private get; set; }
        [Dependency]
        public MediaPlayerWrapper MediaPlayerWrapper { private get; set; }

        [Dependency]
        public IAPController IAPController { private get; set; }

        [Dependency]
        public AudioManager AudioManager { private get; set; }

        [Dependency]
        public FaderManager FaderManager { private get; set; }

        [Dependency]
        public StatisticManager StatisticManager { private get; set; }

        [Dependency]
        public PersistentData SaveData { private get; set; }
        #endregion

        #region UnityMethods

        private void Awake()
        {
            // Sleep timeout is switched off so the device display stays on while the movies and
            // the game run.
            Application.targetFrameRate = _globalConfig.TargetFrameRate;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            DontDestroyOnLoad(gameObject);

            // Providers are built first because SetupContainer registers the two provider fields.
            // Swapping these calls would hand the container provider fields that are still null.
            SetupProviders();
            SetupContainer();

            ((Container)_container).BuildUp(this);

            // These calls run only after BuildUp, because StatisticManager, GAManager,
            // IAPController and FaderManager are injected properties that are unset until then.
            // The purchase controller gets its product list from the serialized IAP config, and
            // the fader is put into its hidden state at once rather than animated.
            StatisticManager.Initialize();
            GAManager.SendStartEvent();
            IAPController.Init(_iapConfig.GetProductInfos());
            FaderManager.SetHiddenNow();

            // Starts the startup chain ShowLogo, OnLogoEnd, PlayIntroMovie, OnMovieFinished, in
            // which each step is triggered from the previous step's callback.
            ShowLogo();
        }
        #endregion

        #region PublicMethods
        /// <summary>
        /// Plays the logo with no way to skip it: canSkip is false. The
        /// main menu scene starts loading only after the logo finishes, so the intro never plays
        /// over an empty scene.
        /// </summary>
        private void ShowLogo()
        {
            var logoPath = Localization.Get("IMULT_VIDEO_LOGO");
            // The callback runs when the logo movie ends. Only then does the main menu load start,
            // with the statistic timer bracketing the load.
            MediaPlayerWrapper.PlayMovie(logoPath, () =>
            {
                StatisticManager.StartLoadMainMenu();
                // DoOnCompleted only attaches a side effect. The trailing Subscribe is what
                // observes the load, so without it the completion block would never run.
                SceneManager.LoadMainMenuScene()
                    .DoOnCompleted(() =>
                    {
                        StatisticManager.StopLoadMainMenu();
                        // Interactivity blocking is turned off once the main menu scene has
                        // loaded, before the intro movie starts.
                        UIManager.BlockInteractivity(false, string.Empty);

                        OnLogoEnd();
                    })
                    .Subscribe();
            }, canSkip: false);
        }

        private void OnLogoEnd()
        {
            // Hides the fader and releases the logo video before the next movie is loaded into the
            // same player.
            FaderManager.Hide();
            MediaPlayerWrapper.UnloadVideo();

            PlayIntroMovie();
        }

        /// <summary>
        /// Public, so other code that gets this instance from the container can replay the intro.
        /// The movie name comes from localization, so the file played follows the current language
        /// table.
        /// </summary>
        public void PlayIntroMovie()
        {
            var movieName = Localization.Get("INTRO_VIDEO_NAME");
            // OnMovieFinished is passed without a canSkip argument, unlike the logo call, so
            // PlayMovie's default for that parameter applies.
            MediaPlayerWrapper.PlayMovie(movieName, OnMovieFinished);
        }

        private void OnMovieFinished()
        {
            // The work happens inside the Show callback, so the video is unloaded and the next
            // screen is chosen while the screen is covered. Hide then reveals the result.
            FaderManager.Show(() =>
            {
                MediaPlayerWrapper.UnloadVideo();
                FaderManager.Hide();
                // PersistentData decides the branch: a first launch goes straight into the first
                // level, and any other launch lands on the map.
                if (PersistentData.IsFirstStart)
                    FirstStart();
                else
                    SecondStart();
            });
        }
        #endregion


        #region PrivateMethods
        private void FirstStart()
        {
            // First throws InvalidOperationException if no task has LevelID 1, so the task list
            // must contain that level. The found task is converted to a template, and that
            // template, not the original task, is selected.
            var task = TasksManager.Tasks.First(t => t.LevelID == 1).ConvertToTaskTemplate();
            TasksManager.SelectTask(task);

            // Clearing first means the location selection holds exactly the task's characters.
            // Without it, earlier choices would remain alongside them.
            CharacterManager.ClearLocationSelectedCharacters();
            foreach (var characterType in task.Characters)
            {
                CharacterManager.SelectCharacterForLocation(characterType, true);
            }

            // The task's Track value, converted with ToString, becomes the location ID that
            // LoadLevel later passes to GameManager.LoadLocation.
            LoadLevel(task.Track.ToString());
        }

        private void SecondStart()
        {
            // The map window opens first and the market window second, in this call order.
            UIManager.ShowWindow<MapWindow>();
            UIManager.ShowWindow<MarketWindow>();
        }

        private void LoadLevel(string locationID)
        {
            // The loading screen is shown before the scene load starts and is not hidden in this
            // method.
            LoadingScreenManager.ShowLoadingScreen();
            SceneManager.LoadGameScene()
                .DoOnCompleted(() =>
                {
                    // GameManager is resolved only after the game scene finishes loading, through
                    // the static ExtendedSceneObject.Builder rather than the _container field.
                    // LoadLocation then receives the ID passed in. As with the main menu load,
                    // Subscribe is what lets this block run.
                    var gameManager = ExtendedSceneObject.Builder.Resolve<GameManager>();
                    gameManager.LoadLocation(locationID);
                }).Subscribe();
        }

        private void SetupProviders()
        {
            // Sixteen minigame factory types are gathered under IMinigameFactory. A new minigame's
            // factory must be registered here to be supplied by the container together with the
            // others.
            _minigameFactoriesProvider = new MultiInjectionProvider<IMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<MagnifierMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<MagicGunMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<DanceMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<FlightMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<HitMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<PuzzleMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<LightMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<TalkMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<LeverMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<ThermalScanerMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<IcePieceMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<FireControlMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<TeleportMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<WindMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<FreezingMinigameFactory>();
            _minigameFactoriesProvider.RegisterType<NatureControlMinigameFactory>();

            // Window factories are split into MainMenuWindowFactory for eleven main-menu windows
            // and GameWindowFactory for eighteen game-scene windows, each generic over the window
            // type it creates. A new window type needs an entry here to be included in the
            // provider.
            _windowFactoriesProvider = new MultiInjectionProvider<IWindowFactory>();
            _windowFactoriesProvider.RegisterType<MainMenuWindowFactory<MainMenuUIController>>();
            _windowFactoriesProvider.RegisterType<MainMenuWindowFactory<PopUpBackground>>();
            _windowFactoriesProvider.RegisterType<MainMenuWindowFactory<MapWindow>>();
            _windowFactoriesProvider.RegisterType<MainMenuWindowFactory<CharacterSelectionWindow>>();
            _windowFactoriesProvider.RegisterType<MainMenuWindowFactory<CollectionWindow>>();
            _windowFactoriesProvider.RegisterType<MainMenuWindowFactory<OptionsWindow>>();
            _windowFactoriesProvider.RegisterType<MainMenuWindowFactory<ShopWindow>>();
            _windowFactoriesProvider.RegisterType<MainMenuWindowFactory<ParentalControlWindow>>();
            _windowFactoriesProvider.RegisterType<MainMenuWindowFactory<RankWindow>>();
            _windowFactoriesProvider.RegisterType<MainMenuWindowFactory<MessagePopUp>>();
            _windowFactoriesProvider.RegisterType<MainMenuWindowFactory<MarketWindow>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<GameHUD>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<MinigameUIController>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<ChaseUIController>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<CollectionUIController>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<GameCharacterSelectionWindow>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<MinigameVictoryWindowAlyonka>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<MinigameVictoryWindowSnejka>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<MinigameVictoryWindowVarya>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<MinigameVictoryWindowMasha>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<WinLabelWindow>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<LevelWinWindow>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<GameWinWindow>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<RestartPopup>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<VictoryWindow>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<FadeWindow>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<TutorialWindow>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<GameCollectionWindow>>();
            _windowFactoriesProvider.RegisterType<GameWindowFactory<PromocodeInputWindow>>();
        }

        private void SetupContainer()
        {
            #region Config

            // Registers this object itself, so injected code can depend on GameMain, for example
            // to call PlayIntroMovie.
            _container.RegisterInstance(this);

            // The serialized config assets are registered as existing instances. This is how the
            // TasksContainer, GlobalConfig and IAPConfig properties get their values during
            // BuildUp.
            _container.RegisterInstance(_globalConfig);
            _container.RegisterInstance(_tasksContainer);
            _container.RegisterInstance(_iapConfig);

            #endregion

            #region Singletons

            // Registrations can be chained because each Register call returns the builder.
            // IResourceManager is mapped to the ResourceManager implementation.
            _container.RegisterSingleton<SceneManager>().RegisterSingleton<IResourceManager, ResourceManager>();

            // The three character factories are registered under string names as well as their
            // interfaces, so a consumer can pick one by its name.
            _container.RegisterSingleton<ICharacterFactory<ILocationCharacterController>, LocationCharacterFactory>("LocationCharacterFactory")
                .RegisterSingleton<ICharacterFactory<IUICharacterController>, UICharacterFactory>("UICharacterFactory")
                .RegisterSingleton<IMinigameCharacterFactory, MinigameCharacterFactory>("MinigameCharacterFactory");

            _container.RegisterSingleton<ILocationFactory, LocationFactory>();

            // PatrolLogHandler is bound as the ILogHandler that the LogHandler property receives.
            _container.RegisterSingleton<SaveLogs>()
                .RegisterSingleton<ILogHandler, PatrolLogHandler>();

            _container.RegisterSingleton<MinigameObjectFactory>();
            // Registered as a singleton; OnMovieFinished reads IsFirstStart from it to choose the
            // startup branch.
            _container.RegisterSingleton<PersistentData>();

            _container.RegisterSingleton<TasksManager>();

            _container.RegisterSingleton<SkinManager>();
            _container.RegisterSingleton<IAPController>();

            _container.RegisterSingleton<CollectionManager>();
            #endregion

            // These three types are registered by type instead of as singletons or instances.
            _container.RegisterType<LevelProgressBarManager>();
            _container.RegisterType<RandomMinigameObjectFactory>();
            _container.RegisterType<PreDefinedMinigameObjectsFactory>();

            #region Managers
            // Managers are created from their prefabs. GameManager, LocationManager,
            // MinigameManager and ChaseController pass false as a second argument, while the rest
            // use the default. The default group includes every manager that Awake and the startup
            // callbacks use through injected properties.
            _container.RegisterManager<LoadingScreenManager>(_loadingScreenManagerPrefab);
            _container.RegisterManager<GameManager>(_gameManagerPrefab, false);
            _container.RegisterManager<DeveloperConsole>(_developerConsolePrefab);
            _container.RegisterManager<LocationManager>(_locationManagerPrefab, false);
            _container.RegisterManager<CharacterManager>(_characterManagerPrefab);
            _container.RegisterManager<MinigameManager>(_minigameManagerPrefab, false);
            _container.RegisterManager<UIManager>(_uiManagerPrefab);
            _container.RegisterManager<GAManager>(_gaManagerPrefab);
            _container.RegisterManager<AudioManager>(_anudioManagerPrefab);
            _container.RegisterManager<ChaseController>(_chaseControllerPrefab, false);
            _container.RegisterManager<BannerManager>(_bannerManager);
            _container.RegisterManager<MediaPlayerWrapper>(_mediaPlayerWrapper);
            _container.RegisterManager<UserRatingManager>(_userRatingManagerPrefab);
            _container.RegisterManager<FaderManager>(_faderMananger);
            _container.RegisterManager<StatisticManager>(_statisticManagerWrapper);

            #endregion
            #region Providers

            // Registering the provider instances lets consumers receive every factory gathered in
            // SetupProviders for IMinigameFactory and IWindowFactory.
            _container.RegisterProvider(_minigameFactoriesProvider);
            _container.RegisterProvider(_windowFactoriesProvider);

            #endregion

            #region SceneObjects

            // Fifteen UI controllers and windows are bound to IControllerManager, each keyed by
            // its own type name, so the name selects the binding.
            _container.RegisterSceneObject<IControllerManager, MinigameUIController>("MinigameUIController");
            _container.RegisterSceneObject<IControllerManager, ChaseUIController>("ChaseUIController");
            _container.RegisterSceneObject<IControllerManager, CollectionUIController>("CollectionUIController");
            _container.RegisterSceneObject<IControllerManager, StartMenuWindow>("StartMenuWindow");
            _container.RegisterSceneObject<IControllerManager, VictoryWindow>("VictoryWindow");
            _container.RegisterSceneObject<IControllerManager, MinigameVictoryWindowMasha>("MinigameVictoryWindowMasha");
            _container.RegisterSceneObject<IControllerManager, MinigameVictoryWindowAlyonka>("MinigameVictoryWindowAlyonka");
            _container.RegisterSceneObject<IControllerManager, MinigameVictoryWindowVarya>("MinigameVictoryWindowVarya");
            _container.RegisterSceneObject<IControllerManager, MinigameVictoryWindowSnejka>("MinigameVictoryWindowSnejka");
            _container.RegisterSceneObject<IControllerManager, GameCharacterSelectionWindow>("GameCharacterSelectionWindow");
            _container.RegisterSceneObject<IControllerManager, WinLabelWindow>("WinLabelWindow");
            _container.RegisterSceneObject<IControllerManager, LevelWinWindow>("LevelWinWindow");
            _container.RegisterSceneObject<IControllerManager, GameWinWindow>("GameWinWindow");
            _container.RegisterSceneObject<IControllerManager, RestartPopup>("RestartPopup");
            _container.RegisterSceneObject<IControllerManager, FadeWindow>("FadeWindow");
            // The attacher and skin entries use RegisterSceneObjectType instead. They bind
            // IAttacher to two named implementations and ISkin to Skin.
            _container.RegisterSceneObjectType<IAttacher, SimpleAttacher>("SimpleAttacher");
            _container.RegisterSceneObjectType<IAttacher, UIAttacher>("UIAttacher");
            _container.RegisterSceneObjectType<ISkin, Skin>("Skin");
            #endregion
        }
    }
    #endregion
}
