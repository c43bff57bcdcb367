/*
 * Game-scene window where the player picks one character for a minigame. On setup it orders
 * character types with the available ones first, groups them, and gives one group to each button
 * from left to right. A character is chosen by the first click on any selectable button, by a
 * timeout, or automatically. The choice stops the timers and the pulsing highlight, switches the
 * buttons to their final look and triggers the animator. Near the end of the Window_out clip the
 * choice is published through OnCharacterSelected, which then completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.Generic.Extensions;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DG.Tweening;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection
{
    [WindowType(SceneTypes.Game)]
    [CanvasType(typeof(MainOverlayCanvas), false, 0)]
    public class GameCharacterSelectionWindow : AbstractWindow
    {
        /// <summary>
        /// Counts the buttons that received at least one available character. Above 1 it enables
        /// clicking, pulsing, statistics and the extra sound; otherwise the window picks on its
        /// own.
        /// </summary>
        private int _selectedCharactersAmount;
        private Animator _animator;
        private CharacterTypes _selectedCharacter;

        [Dependency]
        public MinigameManager MinigameManager
        {
            get; private set;
        }

        [Dependency]
        public CharacterManager CharacterManager { private get; set; }

        /// <summary>
        /// Availability for each character type, with all eight filled in OnComponentsInitialized.
        /// Buttons read it through IsAvailableForSelection.
        /// </summary>
        private Dictionary<CharacterTypes, bool> _minigameSelectedCharacters;

        private readonly Subject<CharacterTypes> _selectedCharacterSubject = new Subject<CharacterTypes>();

        /// <summary>
        /// Selectable buttons are keyed by their shown character and the others by their group key,
        /// so OnGameCharacterSelected can find which button holds the chosen character.
        /// </summary>
        private Dictionary<CharacterTypes, GameCharacterSelectionWindowButton> _buttons = new Dictionary<CharacterTypes, GameCharacterSelectionWindowButton>();

        [Dependency]
        public GlobalConfig GlobalConfig { private get; set; }

        [Dependency]
        public StatisticManager StatisticManager { private get; set; }

        public bool IsInteractable { get; private set; }

        public IObservable<CharacterTypes> OnCharacterSelected
        {
            get { return _selectedCharacterSubject; }
        }

        private Animator Animator { get { return this.Get(ref _animator); } }

        public override void OnComponentsInitialized()
        {
            AudioManager.PlaySound("S0048");
            // Sorted by local x so that group i lands on the i-th button from the left. There must
            // be at least as many buttons as groups.
            var buttons = GetComponentsInChildren<GameCharacterSelectionWindowButton>(true).OrderBy(button => button.transform.localPosition.x).ToList();
            _minigameSelectedCharacters = new Dictionary<CharacterTypes, bool>
            {
                { CharacterTypes.Alyonka, false },
                { CharacterTypes.AlyonkaFairy, false },
                { CharacterTypes.Masha, false },
                { CharacterTypes.MashaFairy, false },
                { CharacterTypes.Sneshka, false },
                { CharacterTypes.SneshkaFairy, false },
                { CharacterTypes.Varya, false },
                { CharacterTypes.VaryaFairy, false },
            };
            foreach(var character in CharacterManager.GetMinigameSelectedCharacters())
                _minigameSelectedCharacters[character] = true;
            // OrderBy is stable and GroupBy keeps first-appearance order, so groups that contain
            // an available character come first and fill the leftmost buttons.
            var characterGroups = _minigameSelectedCharacters.Keys.OrderBy(key => _minigameSelectedCharacters[key] 
                                                                                           ? 0 : 1)
                                                                  .GroupBy(character => character.FairyToDefault())
                                                                  .ToList();
            IObservable<CharacterTypes> characterSelectedObservable = Observable.Empty<CharacterTypes>();
            for (int i = 0, characterGroupsCount = characterGroups.Count; i < characterGroupsCount; i++)
            {
                var button = buttons[i];
                characterSelectedObservable = characterSelectedObservable.Merge(button.SetCharacterGroup(this, characterGroups[i]));
                if (button.Selectable)
                {
                    ++_selectedCharactersAmount;
                    _buttons[button.SelectableCharacterType] = button;
                }
                else
                {
                    _buttons[characterGroups[i].Key] = button;
                }

            }
            // Only the first selection from any button counts; this subscription ignores later
            // clicks.
            characterSelectedObservable.First().Subscribe(OnGameCharacterSelected).AddTo(this);
            var animationListener = Animator.gameObject.AddComponent<AnimationEventsListener>();
            // Fires 0.1 s before the Window_out clip ends. A clip with exactly that name must
            // exist, or First throws. The Animator getter on the previous line has already filled
            // _animator.
            animationListener.AddAnimationEvent(
                "Window_out",
                _animator.runtimeAnimatorController.animationClips.First(x => x.name == "Window_out").length - 0.1f,
                () =>
                {
                    // Subscribers receive the pick only here, after the out animation. The subject
                    // is then finished, so it publishes at most once.
                    _selectedCharacterSubject.OnNext(_selectedCharacter);
                    _selectedCharacterSubject.OnCompleted();
                    _selectedCharacterSubject.Dispose();
                });
            // When the minigame actually starts, this window closes and the minigame progress bar
            // is shown.
            MinigameManager.MinigameStartedStartedObservable
                           .Do(_ =>
                               {
                                   UIManager.CloseWindow<GameCharacterSelectionWindow>();
                                   UIManager.GetWindow<MinigameUIController>().ShowMinigameProgressBar(true);
                               })
                           .Subscribe()
                           .AddTo(this);

            if (_selectedCharactersAmount > 1)
            {
                AudioManager.PlaySound("SD0234");
            }
            base.OnComponentsInitialized();
        }

        public bool IsAvailableForSelection(CharacterTypes characterType)
        {
            return _minigameSelectedCharacters[characterType];
        }

        /// <summary>
        /// Unblocks UI input. With several choices it enables clicks, arms a 6-second fallback that
        /// picks a random character from the manager's selection, and starts pulsing. With one
        /// choice it waits GlobalConfig.GameCharacterSelectionWindowTime and then picks the first
        /// key that _buttons enumerates.
        /// </summary>
        public void InAnimationComplete()
        {
            Debug.Log("[GameCharacterSelectionWindow::InAnimationComplete] Characters amount: " + _selectedCharactersAmount);
            UIManager.BlockInteractivity(false);
            if (_selectedCharactersAmount > 1)
            {
                IsInteractable = true;
                _timer = Observable.Timer(TimeSpan.FromSeconds(6))
                    .Subscribe(_ => OnGameCharacterSelected(CharacterManager.GetMinigameSelectedCharacters().RandomElement()))
                    .AddTo(gameObject);
                CycleButton();
            }
            else
            {
                Observable.Timer(TimeSpan.FromSeconds(GlobalConfig.GameCharacterSelectionWindowTime))
                    .DoOnCompleted(() => { OnGameCharacterSelected(_buttons.Keys.ElementAt(0)); })
                    .Subscribe();
            }
        }


        private DG.Tweening.Sequence _buttonSequence;
        bool selected = false;
        private GameCharacterSelectionWindowButton _lastButton;

        private System.IDisposable _timer;
         /// <summary>
         /// Pulses the icon container of a random button other than the last one, then calls itself
         /// again. The scale goes to x times 1.2 on all axes over 0.25 s, then back to the stored
         /// scale over 0.25 s; from (1,1,1) it goes to (1.2,1.2,1.2) and back. The loop ends once
         /// selected is true.
         /// </summary>
         void CycleButton()
        {
            if (selected)
                return;

            var buttons = _buttons.Values;
            var nextRndButton = buttons.Where(btn => !btn.Equals(_lastButton)).RandomElement();
            _lastButton = nextRndButton;
            var normalScale = nextRndButton.IconsContainer.transform.localScale;
            var enlargedScale = normalScale.x * 1.2f;
            _buttonSequence =  DOTween.Sequence()
                .Append(nextRndButton.IconsContainer.transform.DOScale(enlargedScale, .25f) )
                .Append( nextRndButton.IconsContainer.transform.DOScale(normalScale, .25f))
                .OnComplete(() => CycleButton());
        }

        void CheckAnimationLogic()
        {
            // selected is set before the sequence is completed because Complete runs OnComplete,
            // which calls CycleButton again. The flag makes that call return instead of starting
            // another pulse.
            selected = true;
            if(_timer != null)
                _timer.Dispose();
            if (_buttonSequence != null)
                _buttonSequence.Complete();
        }

        public void OutAnimationComplete()
        {
        }

        /// <summary>
        /// Reached from a click, from the 6-second fallback or from the single-choice timer.
        /// </summary>
        private void OnGameCharacterSelected(CharacterTypes characterType)
        {
            CheckAnimationLogic();
            _selectedCharacter = characterType;
            if (_selectedCharactersAmount > 1)
            {
                // Statistics are sent only when the player had a real choice.
                StatisticManager.SendGameChoice(characterType.ToString());
            }
            foreach (var key in _buttons.Keys)
            {
                _buttons[key].HideIconsOrShowBackground(key == characterType);
            }
            IsInteractable = false; // so 'close animations' doesn't work twice on mib
            Animator.SetTrigger("isComplete");
        }
    }
}
