/*
 * Builds the main menu from button controllers handed to its initializer methods, keeping each
 * button's GameObject in a map keyed by controller type so callers can show, hide or fetch buttons
 * by type. Clicks arrive at the handler methods. Back, collection, play and buy clicks are pushed
 * into subjects that the public observables expose. The back and collection observables give each
 * subscriber only its next click. The options click opens a parental check before the options
 * window. The buy-all click opens the shop and re-checks the buy-all button once the shop
 * completes its close signal.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ParentalControl;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop;

using UnityDI;

using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu {
    /// <summary>
    /// The attributes tie this controller to a canvas type and to the main menu and game scene
    /// types.
    /// </summary>
    [CanvasType(typeof(MainCameraCanvas))]
    [WindowType(SceneTypes.MainMenu, SceneTypes.Game)]
    public class MainMenuUIController : AbstractControllerManager {
        #region Public Fields

        /// <summary>
        /// Injected; supplies the music track that Start plays.
        /// </summary>
        [Dependency]
        public GlobalConfig GlobalConfig { private get; set; }

        /// <summary>
        /// Injected; RefreshBuyAllButton counts the available characters in its progress data.
        /// </summary>
        [Dependency]
        public PersistentData PersistentData { private get; set; }

        #endregion

        #region Private Fields

        /// <summary>
        /// Set only by BuyAllInitializeButton; RefreshBuyAllButton dereferences it when the
        /// character count is four, so that initializer must have run first.
        /// </summary>
        private MainMenuBuyAllController buttonController;

        /// <summary>
        /// Keyed by the type argument used at registration, so registering a second controller of
        /// the same type replaces the first entry.
        /// </summary>
        private readonly Dictionary<Type, GameObject> _buttons = new Dictionary<Type, GameObject>();

        /// <summary>
        /// One subject per button; the click handlers push the clicked controller into them and the
        /// public properties hand them out.
        /// </summary>
        private readonly Subject<MainMenuBackButtonController> _backButtonClickSubject = new Subject<MainMenuBackButtonController>();
        private readonly Subject<MainMenuCollectionButtonController> _collectionButtonClickSubject = new Subject<MainMenuCollectionButtonController>();
        private readonly Subject<MainMenuOptionsButtonController> _optionsButtonClickSubject = new Subject<MainMenuOptionsButtonController>();
        private readonly Subject<MainMenuPlayButtonController> _playButtonClickSubject = new Subject<MainMenuPlayButtonController>();
        private readonly Subject<MainMenuBuyButtonController> _buyButtonClickSubject = new Subject<MainMenuBuyButtonController>();

        #endregion

        #region Public Properties

        /// <summary>
        /// First() makes each subscription end after one click, so a caller that wants the next
        /// click must read the property and subscribe again.
        /// </summary>
        public IObservable<MainMenuBackButtonController> OnBackButtonClick {
            get {
                return _backButtonClickSubject.First();
            }
        }
        public IObservable<MainMenuCollectionButtonController> OnCollectionButtonClick {
            get {
                return _collectionButtonClickSubject.First();
            }
        }
        public IObservable<MainMenuOptionsButtonController> OnOptionsButtonClick {
            get {
                return _optionsButtonClickSubject.First();
            }
        }
        /// <summary>
        /// Returns the subject itself, so a subscriber gets every play click until it disposes its
        /// subscription.
        /// </summary>
        public IObservable<MainMenuPlayButtonController> OnPlayButtonClick {
            get {
                return _playButtonClickSubject;
            }
        }
        public IObservable<MainMenuBuyButtonController> OnBuyButtonClick {
            get {
                return _buyButtonClickSubject;
            }
        }

        #endregion

        #region Unity Messages

        private void Start() {
            AudioManager.PlayMusic(GlobalConfig.MainMusic);
        }

        /// <summary>
        /// Disposes every subject together with its subscriptions when the menu object is
        /// destroyed.
        /// </summary>
        private void OnDestroy() {
            _backButtonClickSubject.Dispose();
            _collectionButtonClickSubject.Dispose();
            _optionsButtonClickSubject.Dispose();
            _playButtonClickSubject.Dispose();
            _buyButtonClickSubject.Dispose();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Intersecting with the registered keys skips any type that was never registered instead
        /// of throwing, and repeated types are used once; passing the play type plus an unknown
        /// type toggles only the play button.
        /// </summary>
        public void SetButtonsVisibility(bool isVisible, params Type[] buttonTypes) {
            var intersection = _buttons.Keys.Intersect(buttonTypes);
            foreach(var elem in intersection) {
                _buttons[elem].SetActive(isVisible);
            }
        }

        /// <summary>
        /// A transparency above 0.9 counts as active. With 0.95 and an already active button the
        /// method returns early, while 0.5 on an active button calls ToggleState(0.5). It throws if
        /// no play button has been registered.
        /// </summary>
        public void TogglePlayButtonState(float transparency) {
            var playButtonController = GetButtonGameObject<MainMenuPlayButtonController>(typeof (MainMenuPlayButtonController));
            if (playButtonController.IsActive == (transparency > 0.9f)) {
                return;
            }

            playButtonController.ToggleState(transparency);
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a type that was never registered.
        /// </summary>
        public GameObject GetButtonGameObject(Type buttonControllerType) {
            return _buttons[buttonControllerType];
        }

        /// <summary>
        /// Looks up the registered GameObject as above and returns its component of type T.
        /// </summary>
        public T GetButtonGameObject<T>(Type buttonControllerType) {
            return _buttons[buttonControllerType].GetComponent<T>();
        }

        #endregion

        #region Initializers

        /// <summary>
        /// Each initializer receives a controller of its parameter type and registers its
        /// GameObject under that type.
        /// </summary>
        [Initializer]
        private void BackButtonInitializer(MainMenuBackButtonController buttonController) {
            ButtonInitializer(buttonController);
        }

        [Initializer]
        private void BuyAllInitializeButton(MainMenuBuyAllController buttonController) {
            ButtonInitializer(buttonController);
            this.buttonController = buttonController;

            // Runs after the field is assigned, because RefreshBuyAllButton reads it.
            RefreshBuyAllButton();
        }

        [Initializer]
        private void CollectionButtonInitializer(MainMenuCollectionButtonController buttonController) {
            ButtonInitializer(buttonController);
        }

        [Initializer]
        private void OptionsButtonInitializer(MainMenuOptionsButtonController buttonController) {
            ButtonInitializer(buttonController);
        }

        [Initializer]
        private void PlayButtonInitializer(MainMenuPlayButtonController buttonController) {
            ButtonInitializer(buttonController);
            // Starts the play button at transparency 0.5, which is below the 0.9 threshold that
            // TogglePlayButtonState treats as active.
            buttonController.ToggleState(0.5f);
        }

        [Initializer]
        private void BuyButtonInitializer(MainMenuBuyButtonController buttonController) {
            ButtonInitializer(buttonController);
        }

        /// <summary>
        /// The key is the compile-time type argument, not the runtime type, so each initializer's
        /// parameter type becomes the lookup key.
        /// </summary>
        private void ButtonInitializer<TController>(TController buttonController) where TController : ButtonClickController {
            _buttons[typeof(TController)] = buttonController.gameObject;
        }

        #endregion
        /// <summary>
        /// Hides the buy-all button and shrinks it to zero scale once exactly four characters are
        /// available. Any other count leaves the button as it is and does not show it again.
        /// </summary>
        public void RefreshBuyAllButton() {
            if(PersistentData.Progress.AvailableCharacters.Count() == 4)
            {
                buttonController.gameObject.SetActive(false);
                buttonController.transform.localScale = Vector3.zero;
            }
        }
        #region Handlers

        [Handler]
        private void BuyAllButtonClick(MainMenuBuyAllController buttonController)
        {
            ShopWindow shopController = UIManager.GetWindow<ShopWindow>();
            shopController.DontShowBanner();
            MapWindow mapWindow = FindObjectOfType<MapWindow>();

            // With no MapWindow in the scene the shop is opened with source "HUD_charselect",
            // otherwise with "HUD_mainscreen".
            string source = mapWindow == null ? "HUD_charselect" : "HUD_mainscreen";
            shopController.UpdateWindowType(ShopWindowType.All, source);

            // When the shop's close stream completes, the button is re-checked so that a purchase
            // bringing the count to four hides it.
            shopController.ShopClosedObservable
                          .DoOnCompleted(() =>
                          {
                              RefreshBuyAllButton();
                          })
                          .Subscribe();
        }


        [Handler]
        private void BackButtonClickHandler(MainMenuBackButtonController buttonController) {
            _backButtonClickSubject.OnNext(buttonController);
        }

        [Handler]
        private void CollectionButtonClickHandler(MainMenuCollectionButtonController buttonController) {
            _collectionButtonClickSubject.OnNext(buttonController);
        }

        /// <summary>
        /// Returns if a parental control window is already active, so repeated clicks do not open a
        /// second one.
        /// </summary>
        [Handler]
        private void OptionsButtonClickHandler(MainMenuOptionsButtonController buttonController) {
            if (UIManager.IsWindowActive<ParentalControlWindow>()) {
                return;
            }

            var parentalControlWindow = UIManager.ShowWindow<ParentalControlWindow>();

            parentalControlWindow.Init();
            // Only a true result from the parental check opens the options window.
            parentalControlWindow.ParentalControlResultObservable.Subscribe(result => {
                if (result) {
                    UIManager.ShowWindow<OptionsWindow>();
                }
            });
        }

        [Handler]
        private void PlayButtonClickHandler(MainMenuPlayButtonController buttonController) {
            _playButtonClickSubject.OnNext(buttonController);
        }

        [Handler]
        private void BuyButtonClickHandler(MainMenuBuyButtonController buttonController) {
            _buyButtonClickSubject.OnNext(buttonController);
        }

        #endregion
    }
}
