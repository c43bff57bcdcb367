/*
 * Runs the victory sequence at the end of a minigame. It maps the character to its own victory
 * window, first shows the win label, then opens the character window once the label's effects
 * complete. When that window's animation completes, it closes the window and reports the minigame
 * controller once through VictoryWindowsCycleFinished. ShowLevelVictory separately hides HUD
 * controls for a level win.
 */
using System;
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.WinLabel;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    /// <summary>
    /// Minigame victory views controller
    /// </summary>
    public class MinigameVictoryWindowsController
    {
        #region Fields

        private readonly UIManager _uiManager;

        /// <summary>
        /// Each entry opens the character's victory window when invoked and returns it.
        /// </summary>
        private readonly Dictionary<CharacterTypes, Func<AbstractMinigameVictoryWindow>> _characterWindowType =
           new Dictionary<CharacterTypes, Func<AbstractMinigameVictoryWindow>>();

        private Subject<IMinigameController> _windowAniamtionFinishedSubject;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Returns the subject made by the latest StartVictoryWindowSequence call. It is null
        /// before the first call, so subscribe after starting the sequence.
        /// </summary>
        public IObservable<IMinigameController> VictoryWindowsCycleFinished
        {
            get
            {
                return _windowAniamtionFinishedSubject;
            }
        }

        #endregion // Properties

        #region Methods

        public MinigameVictoryWindowsController(UIManager uiManager)
        {
            _uiManager = uiManager;
            LoadDictionary();
        }

        private void LoadDictionary()
        {
            // Only these four base character types have windows. Fairy variants are mapped onto
            // them before lookup.
            _characterWindowType.Add(CharacterTypes.Alyonka, () => (_uiManager.ShowWindow<MinigameVictoryWindowAlyonka>()));
            _characterWindowType.Add(CharacterTypes.Sneshka, () => (_uiManager.ShowWindow<MinigameVictoryWindowSnejka>()));
            _characterWindowType.Add(CharacterTypes.Masha, () => (_uiManager.ShowWindow<MinigameVictoryWindowMasha>()));
            _characterWindowType.Add(CharacterTypes.Varya, () => (_uiManager.ShowWindow<MinigameVictoryWindowVarya>()));
        }

        /// <summary>
        /// A fresh subject per run lets each sequence emit and complete exactly once.
        /// </summary>
        public void StartVictoryWindowSequence(IMinigameController minigameController)
        {
            _windowAniamtionFinishedSubject = new Subject<IMinigameController>();
            EnableVictory(minigameController);
        }

        /// <summary>
        /// Hides the move button, progress bar and quit button plus the direction image, then
        /// returns a sequence that emits a single Unit at once.
        /// </summary>
        public IObservable<Unit> ShowLevelVictory()
        {
            var gameHud = _uiManager.GetWindow<GameHUD>();
            gameHud.ToggleComponentsVisibility(false, typeof(MoveButtonController),
                typeof(LevelProgressBar), typeof(QuitButtonController));
            gameHud.ToggleDirectionImage(false);
            return Observable.Return(Unit.Default);
        }

        /// <summary>
        /// For an unknown character or a missing win label, this logs and returns. The subject then
        /// never emits or completes.
        /// </summary>
        private void EnableVictory(IMinigameController minigameController)
        {
            var characterType = minigameController.GetCharacterType();
            if (characterType.IsFairyTypeCharacter())
            {
                characterType = characterType.FairyToDefault();
            }
            if (!_characterWindowType.ContainsKey(characterType))
            {
                Debug.LogError("[MinigameVictoryWindowsController::EnableVictory] Character is not recognized.");
                return;
            }

            var winLabelWindow = _uiManager.ShowWindow<WinLabelWindow>();
            if (winLabelWindow == null)
            {
                Debug.LogError("[MinigameVictoryWindowsController::EnableVictory] WinLabelWindow is NULL.");
                return;
            }
            // The callback runs only when the label's effects sequence completes, not on its
            // individual values.
            winLabelWindow.OnWindowEffectsFinished.DoOnCompleted(() => EnableVictoryWindow(minigameController))
            .Subscribe();
        }

        private void EnableVictoryWindow(IMinigameController minigameController)
        {
            var characterType = minigameController.GetCharacterType();
            if (characterType.IsFairyTypeCharacter())
            {
                characterType = characterType.FairyToDefault();
            }
            // Invoking the delegate shows the window. The key exists because EnableVictory has
            // already checked it.
            var window = _characterWindowType[characterType]();
            _uiManager.CloseWindow<WinLabelWindow>();
            _uiManager.CloseWindow<FadeWindow>();
            // When no window is returned, the finished subject never emits.
            if (window != null)
                window.AnimationCompletedObservable
                    .DoOnCompleted(() =>
                    {
                        _uiManager.CloseWindow(window.GetType());
                        // Emits the controller, then completes, so subscribers get exactly one
                        // value per sequence.
                        _windowAniamtionFinishedSubject.OnNext(minigameController);
                        _windowAniamtionFinishedSubject.OnCompleted();
                    }).Subscribe();
        }

        #endregion // Methods
    }
}
