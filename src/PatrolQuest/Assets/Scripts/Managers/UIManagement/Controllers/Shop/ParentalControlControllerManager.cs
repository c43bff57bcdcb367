/*
 * Runs a parental-control check. Init picks a random symbol, shows localized text naming the
 * symbol to hold and for how many seconds, gives every registered button that hold time and plays
 * the activate animation. A press on any other symbol, the exit button, or any pointer-up result
 * ends the check through Deactivate, which acts at most once per Init. The verdict comes out of
 * ParentalControlResultObservable and is true only when the matching symbol's button reports a
 * completed hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop
{
    public class ParentalControlControllerManager : AbstractControllerManager
    {
        /// <summary>
        /// Guards Deactivate so it runs once per check; Init clears it again.
        /// </summary>
        private bool _isDeactivating;
        private GameObject _exitButton;
        private ParentalControlSymbolType _currentSymbolType;
        private Animator _parentalControlAnimator;
        private List<ParentalControlButtonController> _parentalControlButtons = new List<ParentalControlButtonController>();
        private readonly Subject<Unit> _parentalControlDeactivatedSubject = new Subject<Unit>();
        private readonly Subject<bool> _parentalControlResultSubject = new Subject<bool>();
        [SerializeField] private UITextLocalizationSetter _symbolText;
        /// <summary>
        /// Every symbol that Init can pick needs an entry here, or the lookup in Init throws.
        /// </summary>
        private Dictionary<ParentalControlSymbolType, string> _parentalControlLocalizationTags = new Dictionary<ParentalControlSymbolType, string>()
        {
            {ParentalControlSymbolType.Circle, "PCONTROL_HOLD_CIRCLE"},
            {ParentalControlSymbolType.Diamond, "PCONTROL_HOLD_DIAMOND"},
            {ParentalControlSymbolType.Square, "PCONTROL_HOLD_SQUARE"},
            {ParentalControlSymbolType.Triangle, "PCONTROL_HOLD_TRIANGLE"},
        };

        [ManagerDependency(typeof(ShopWindow))]
        public IControllerManager ShopWindow
        {
            set { BindTo(this, value); }
        }

        public Animator ParentalControlAnimator
        {
            // Fetches the Animator lazily if Awake did not set it.
            get { return _parentalControlAnimator ?? (_parentalControlAnimator = GetComponent<Animator>()); }
        }

        public IObservable<Unit> ParentalControlDeactivatedObservable
        {
            get { return _parentalControlDeactivatedSubject; }
        }

        public IObservable<bool> ParentalControlResultObservable
        {
            get { return _parentalControlResultSubject; }
        }

        public override void Awake()
        {
            _parentalControlAnimator = GetComponent<Animator>();
            if (_parentalControlAnimator == null)
            {
                Debug.LogError("[ParentalControlControllerManager:Awake] Animator not found");
            }

            base.Awake();
        }

        public void Init(int unlockSeconds)
        {
            var availableSymbols = Enum.GetValues(typeof(ParentalControlSymbolType)).Cast<ParentalControlSymbolType>().ToList();
            // Random.Range with ints excludes the upper bound, so every enum value can be chosen
            // and no index falls out of range.
            _currentSymbolType = availableSymbols[Random.Range(0, availableSymbols.Count)];
            _symbolText.SetLocallizedTextWithParams(_parentalControlLocalizationTags[_currentSymbolType], unlockSeconds.ToString());
            // Buttons registered after this call keep whatever HoldTimeout they had.
            _parentalControlButtons.ForEach(x=>x.HoldTimeout = unlockSeconds);
            _isDeactivating = false;
            ParentalControlAnimator.SetTrigger("activate");
            // Needs the exit button initializer to have run first, since _exitButton is only set
            // there.
            _exitButton.gameObject.SetActive(true);
        }
        
        [Initializer]
        private void InitializeParentalControlButton(ParentalControlButtonController buttonController)
        {
            _parentalControlButtons.Add(buttonController);
            
            buttonController.PointerUpObservable.Do(status =>
            {
                // A completed hold on the wrong symbol, or any early release, gives false; each
                // result also ends the check.
                _parentalControlResultSubject.OnNext(status && buttonController.SymbolType == _currentSymbolType);
                Deactivate();
            }).Subscribe();
        }
        
        [Initializer]
        private void InitializeParentalControlButton(ParentalControlExitButtonController buttonController)
        {
            _exitButton = buttonController.gameObject;
            _exitButton.gameObject.SetActive(false);
        }
        
        [Handler]
        private void ParentalControlButtonDownHandler(ParentalControlButtonController parentalControlButton)
        {
            // Pressing the correct symbol lets the hold continue; pressing any other symbol ends
            // the check at once.
            if(parentalControlButton.SymbolType == _currentSymbolType)
                return;
            
            Deactivate();
        }
        
        [Handler]
        private void ParentalControlExitButtonHandler(ParentalControlExitButtonController parentalControlButton)
        {
            Deactivate();
        }
        
        public void Deactivate()
        {
            // Later calls, such as the pointer-up after a wrong-symbol press, return here without
            // re-triggering the animation or event.
            if(_isDeactivating)
                return;

            _isDeactivating = true;
            _parentalControlDeactivatedSubject.OnNext(Unit.Default);
            ParentalControlAnimator.SetTrigger("deactivate");
            _exitButton.gameObject.SetActive(false);
        }
    }
}
