/*
 * Parental gate popup: the user has to hold the button showing a randomly chosen symbol, with
 * Config.ParentalControlUnlockTime as the hold timeout. The outcome is pushed once through
 * ParentalControlResultObservable and the stream then completes; a wrong symbol, the exit button
 * or the background back button give false, and a matching button's pointer-up status is passed
 * on. Deactivate plays the close animation, and an animation event near its end closes the window.
 * The initializers must register the buttons before Init and OnComponentsInitialized run, since
 * both use them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop;
using UnityDI;
using UnityEngine;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ParentalControl
{
    [WindowType(SceneTypes.MainMenu)]
    [CanvasType(typeof(MainOverlayCanvas), true)]
    public class ParentalControlWindow : AbstractPopUp
    {
        [Dependency]
        public GlobalConfig Config { private get; set; }

        /// <summary>
        /// Kept only so OnComponentsInitialized can subscribe to its back button.
        /// </summary>
        public override PopUpBackground PopUpBackground { set { _popupBackground = value; } }
        private PopUpBackground _popupBackground;
        public override MainMenuUIController MainMenuUIController
        {
            set
            {
                base.MainMenuUIController = value;
                // All main menu back and buy buttons are hidden, so the popup's own controls are
                // the only way out.
                value.SetButtonsVisibility(false, typeof(MainMenuBackButtonController));
                value.SetButtonsVisibility(false, typeof(MainMenuBuyButtonController));
                value.SetButtonsVisibility(false, typeof(MainMenuBuyAllController));
            }
        }

        public Animator ParentalControlAnimator { get {return _parentalControlAnimator ?? (_parentalControlAnimator = GetComponent<Animator>()); } }
        /// <summary>
        /// After OnCompleted the subject ignores further OnNext calls, so only the first result
        /// from any path reaches subscribers.
        /// </summary>
        public IObservable<bool> ParentalControlResultObservable { get { return _parentalControlResultSubject; } }

        [SerializeField] 
        private UITextLocalizationSetter _symbolText;

        private bool _isDeactivating;
        private GameObject _exitButton;
        private ParentalControlSymbolType _currentSymbolType;
        private Animator _parentalControlAnimator;

        private List<ParentalControlWindowButtonController> _parentalControlButtons = new List<ParentalControlWindowButtonController>();
        private readonly Subject<bool> _parentalControlResultSubject = new Subject<bool>();

        /// <summary>
        /// Every symbol value Init can pick needs an entry, or the lookup in Init throws.
        /// </summary>
        private Dictionary<ParentalControlSymbolType,string> _parentalControlLocalizationTags = new Dictionary<ParentalControlSymbolType,string>()
        {
            { ParentalControlSymbolType.Circle, "PCONTROL_HOLD_CIRCLE" },
            { ParentalControlSymbolType.Diamond, "PCONTROL_HOLD_DIAMOND" },
            { ParentalControlSymbolType.Square, "PCONTROL_HOLD_SQUARE" },
            { ParentalControlSymbolType.Triangle, "PCONTROL_HOLD_TRIANGLE" },  
        };

        public override void Awake()
        {
            _parentalControlAnimator = GetComponent<Animator>();
            if (_parentalControlAnimator == null)
            {
                Debug.LogError("[ParentalControlWindow::Awake] Animator not found");
            }

            base.Awake();
        }

        public void Init()
        {
            var values = ((ParentalControlSymbolType[])Enum.GetValues(typeof(ParentalControlSymbolType))).Cast<ParentalControlSymbolType>().ToList();
            // Random.Range with ints excludes the upper bound, so with 4 symbols the index is 0 to
            // 3.
            _currentSymbolType = values[UnityEngine.Random.Range(0, values.Count)];

            _isDeactivating = false;
            _symbolText.SetLocallizedTextWithParams(_parentalControlLocalizationTags[_currentSymbolType],Config.ParentalControlUnlockTime.ToString());
            // Applies to buttons already registered; ones added later keep their own timeout.
            _parentalControlButtons.ForEach(x => x.HoldTimeout = Config.ParentalControlUnlockTime);
        }

        public override void OnComponentsInitialized()
        {
            // The exit button was hidden when it was registered and is shown only now.
            _exitButton.gameObject.SetActive(true);

            // Background back reports false and closes at once, without the close animation.
            _popupBackground.OnBackgroudBackButtonClicked.Subscribe(_ =>
            {
                _parentalControlResultSubject.OnNext(false);
                _parentalControlResultSubject.OnCompleted();
                UIManager.CloseWindow<ParentalControlWindow>(this);
            });

            AnimationEventsListener listener = gameObject.AddComponent<AnimationEventsListener>();
            // Fires 0.1 s before the end of the clip named popup_close in any letter case, e.g. at
            // 0.4 s for a 0.5 s clip; First throws if no such clip exists.
            listener.AddAnimationEvent("PopUp_close", _parentalControlAnimator.runtimeAnimatorController.animationClips.First(x => x.name.ToLower() == "popup_close").length - 0.1f, () =>
            {
                UIManager.CloseWindow<ParentalControlWindow>(this);
            });
        }

        [Initializer]
        private void InitializeParentalControlButton(ParentalControlWindowButtonController buttonController)
        {
            _parentalControlButtons.Add(buttonController);
            // Do only runs once subscribed, hence the empty Subscribe; any pointer-up status is
            // published, then the window closes.
            buttonController.PointerUpObservable.Do(status =>
                {
                    _parentalControlResultSubject.OnNext(status);
                    _parentalControlResultSubject.OnCompleted();
                    Deactivate();
                }).Subscribe();
        }

        [Initializer]
        private void InitializeParentalControlButton(ParentalControlWindowExitButtonController buttonController)
        {
            _exitButton = buttonController.gameObject;
            _exitButton.gameObject.SetActive(false);
        }

        [Handler]
        private void ParentalControlButtonDownHandler(ParentalControlWindowButtonController parentalControlButton)
        {
            // A press on the matching symbol is left to its pointer-up; any other symbol fails the
            // check at once.
            if (parentalControlButton.SymbolType==_currentSymbolType)
            {
                return;
            }

            _parentalControlResultSubject.OnNext(false);
            _parentalControlResultSubject.OnCompleted();
            Deactivate();
        }

        [Handler]
        private void ParentalControlExitButtonHandler(ParentalControlWindowExitButtonController parentalControlButton)
        {
            _parentalControlResultSubject.OnNext(false);
            _parentalControlResultSubject.OnCompleted();
            Deactivate();
        }

        public void Deactivate()
        {
            // Stops a second trigger while the close animation plays, since several paths end
            // here; Init clears the flag again.
            if (_isDeactivating)
            {
                return;
            }

            _isDeactivating = true;

            ParentalControlAnimator.SetTrigger("PopUp_close");
            _exitButton.gameObject.SetActive(false);
        }
    }
}
