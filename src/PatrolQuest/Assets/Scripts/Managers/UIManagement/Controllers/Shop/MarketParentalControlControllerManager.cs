/*
 * Runs a parental-control gate in front of a market action. Init picks a random symbol, shows a
 * localized prompt with the hold time, gives that time to every registered symbol button, plays
 * the "activate" trigger and shows the exit button. The gate is ended through Deactivate in three
 * ways: a press on a wrong symbol, the exit button, or any pointer-up. On pointer-up it first
 * publishes a result, which is true only for a successful hold on the asked symbol. The exit
 * button must be registered by its initializer before Init or Deactivate runs, because both use
 * _exitButton directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using UniRx;
using UnityEngine;
using UnityUi.Localization;
using Random = UnityEngine.Random;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop
{
    public class MarketParentalControlControllerManager : AbstractControllerManager
    {
        [SerializeField] private UITextLocalizationSetter _symbolText;
        
        /// <summary>
        /// Filled by the button initializer. Init sets the HoldTimeout of every button in this
        /// list.
        /// </summary>
        private List<MarketParentalControlButtonController> _parentalControlButtons = new List<MarketParentalControlButtonController>();
        
        /// <summary>
        /// Cleared in Init and set in Deactivate, so the gate closes only once per Init. For
        /// example, a wrong-symbol press followed by its pointer-up sends one deactivated event,
        /// not two.
        /// </summary>
        private bool _isDeactivating = false;
        
        private readonly Subject<Unit> _parentalControlDeactivatedSubject = new Subject<Unit>();
        private readonly Subject<bool> _parentalControlResultSubject = new Subject<bool>();

        private GameObject _exitButton;
        
        /// <summary>
        /// Chosen in Init. The pointer-up path and the button-down handler compare button symbols
        /// against it.
        /// </summary>
        private ParentalControlSymbolType _currentSymbolType;
        
        /// <summary>
        /// Needs an entry for every value of the enum, because Init looks up a randomly chosen
        /// value directly and would throw KeyNotFoundException for a value with no entry.
        /// </summary>
        private Dictionary<ParentalControlSymbolType, string> _parentalControlLocalizationTags = new Dictionary<ParentalControlSymbolType, string>()
        {
            {ParentalControlSymbolType.Circle, "PCONTROL_HOLD_CIRCLE"},
            {ParentalControlSymbolType.Diamond, "PCONTROL_HOLD_DIAMOND"},
            {ParentalControlSymbolType.Square, "PCONTROL_HOLD_SQUARE"},
            {ParentalControlSymbolType.Triangle, "PCONTROL_HOLD_TRIANGLE"},
        };


        private Animator _parentalControlAnimator;

        
        [ManagerDependency(typeof(DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Market.MarketWindow))]
        public IControllerManager MultOffer
        {
            set
            {
                BindTo(this, value);
            }
        }

        public Animator ParentalControlAnimator
        {
	        // Fetches the Animator on first use. This covers calls made before Awake has cached
	        // it.
	        get { return _parentalControlAnimator ?? (_parentalControlAnimator = GetComponent<Animator>()); }
        }

        public IObservable<Unit> ParentalControlDeactivatedObservable => _parentalControlDeactivatedSubject;
        public IObservable<bool> ParentalControlResultObservable => _parentalControlResultSubject;

        public override void Awake()
        {
            _parentalControlAnimator = GetComponent<Animator>();
            if (_parentalControlAnimator == null) Debug.LogError($"[ParentalControlControllerManager:Awake] Animator not found");
            
            base.Awake();
        }

        public void Init(int unlockSeconds)
        {
	        // Enum.GetValues lists every declared symbol. Random.Range(int, int) excludes its
	        // upper bound, so with four symbols the index is 0 to 3 and each is equally likely.
	        var symbolTypeList = Enum.GetValues(typeof(ParentalControlSymbolType)).Cast<ParentalControlSymbolType>().ToList();
	        
	        _currentSymbolType = symbolTypeList[Random.Range(0, symbolTypeList.Count)];

            // The hold time in seconds is passed as the text parameter of the chosen symbol's
            // prompt.
            _symbolText.SetLocallizedTextWithParams(_parentalControlLocalizationTags[_currentSymbolType], unlockSeconds.ToString());
            
            _parentalControlButtons.ForEach(x => x.HoldTimeout = unlockSeconds);
            
            // Re-arms Deactivate so this new session can be closed again.
            _isDeactivating = false;
            
            ParentalControlAnimator.SetTrigger("activate");
            _exitButton.gameObject.SetActive(true);
        }

        [Initializer]
        private void InitializeParentalControlButton(MarketParentalControlButtonController buttonController)
        {
            // The list is kept so a later Init can update each button's hold time.
            _parentalControlButtons.Add(buttonController);
            
            // Every pointer-up reports its result first (true only for a long enough hold on the
            // asked symbol) and then closes the gate. Subscribers see the result before the
            // deactivated event.
            buttonController.PointerUpObservable.Do(status =>
            {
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
        private void ParentalControlButtonDownHandler(MarketParentalControlButtonController parentalControlButton)
        {
	        // Pressing the asked symbol keeps the gate open so the hold can go on. Any other
	        // symbol closes the gate at once, and no result is published until that button's
	        // pointer-up.
	        if (parentalControlButton.SymbolType == _currentSymbolType) return;

	        Deactivate();
        }
        
        [Handler]
        private void ParentalControlExitButtonHandler(ParentalControlExitButtonController parentalControlButton)
        {
	        Deactivate();
        }

        public void Deactivate()
        {
            // Repeat calls after the first return here until the next Init.
            if (_isDeactivating) return;

            _isDeactivating = true;

            // Subscribers are notified before the close animation and before the exit button is
            // hidden.
            _parentalControlDeactivatedSubject.OnNext(Unit.Default);

            ParentalControlAnimator.SetTrigger("deactivate");
            _exitButton.gameObject.SetActive(false);
        }
    }
}
