/*
 * Runs the freezing minigame. PrepareMinigame builds the brush manipulator on the main overlay
 * canvas and initialises the scene's freezing informer. It instantiates the mask prefab chosen by
 * saved level progress, lines it up with the informer's symbol, and wires progress, animation
 * events and the tutorial. Progress past the configured win value stops help and clears the
 * symbol. Two events near the end of the character's "freeze_action" clip play the informer's
 * finish and then report that the minigame is ready to finish.
 */
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Freezing
{
    using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
    using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;

    using UniRx;

    using UnityEngine;

    [MinigameType(MinigameTypes.Freezing)]
    public class FreezingMinigameController : AbstractMinigameController<MinigameCharacterController>
    {
        #region Fields

        [SerializeField]
        private List<TextureMaskObject> _textureMaskObjects;

        [SerializeField]
        private FreezingMinigameBrushManipulator _brushManipulatorPrefab;

        private AnimationEventsListener _characterEventsListener;
        private TextureMaskObject _textureMaskObject;
        private FreezingMinigameBrushManipulator _brushManipulator;
        private FreezingMinigameInformer _minigameInformer;
        #endregion
        
        #region Overrides

        protected override IObservable<string> PrepareMinigame()
        {
            // All setup runs synchronously on subscription, and the observable emits one message
            // and then completes; Disposable.Empty is returned because unsubscribing has nothing
            // to undo.
            return Observable.Create<string>(observer =>
             {
                 Canvas canvas = UIManager.GetCanvas<MainOverlayCanvas>().Canvas;

                 this._brushManipulator = Instantiate(this._brushManipulatorPrefab);
                 this._brushManipulator.Attacher.AttachTo(canvas.transform);
                 this._brushManipulator.transform.SetAsFirstSibling();

                 this.UIManager.CloseCharacterSelectionWindow.First()
                     .Subscribe(_ => this.OnCloseCharacterSelectionWindow())
                     .AddTo(this);

                 this._minigameInformer = this.MinigameObject.GetComponentInChildren<FreezingMinigameInformer>();
                 this._minigameInformer.Init();

                 // The index must stay below the number of mask prefabs.
                 var index = SaveData.LevelProgress.GetAvailableMinigameIndex(MinigameTypes.Freezing, this._textureMaskObjects.Count);
                 TextureMaskObject textureMaskObject = Instantiate(this._textureMaskObjects[index]);
                 textureMaskObject.transform.SetParent(this._brushManipulator.transform);
                 this._textureMaskObject = textureMaskObject.GetComponent<TextureMaskObject>();

                 // Only the symbol's horizontal screen coordinate is used. The mask's local y is
                 // then set to 0 while its local x is kept, so the mask stays horizontally aligned
                 // with the symbol.
                 var screenPos = Camera.main.WorldToScreenPoint(this._minigameInformer.ObjectPosition).x;
                 this._textureMaskObject.transform.position = new Vector3(screenPos, 0);
                 
                 this._textureMaskObject.transform.localPosition = new Vector3(this._textureMaskObject.transform.localPosition.x, 0);
                 this._textureMaskObject.transform.localScale = Vector3.one;

                 this._brushManipulator.Init(this._textureMaskObject, this.GetCharacterType());

                 // Every progress value passes through CheckProgress until the first one strictly
                 // above FreezingGameWinConditionValue. With a threshold of 0.8, the values 0.5,
                 // 0.8 and 0.81 call CheckProgress three times and take the win branch once, at
                 // 0.81.
                 this._brushManipulator.OnProgressChanged
                     .Do(this.CheckProgress)
                     .First(x => x > this.GlobalConfig.FreezingGameWinConditionValue)
                     .Subscribe(_ =>
                     {
                         this.StopHelp();
                         this._textureMaskObject.DisableSymbol();
                         // The character's event animation starts once the symbol fill first drops
                         // to 0.5 or below.
                         this._textureMaskObject.SymbolFillObservable.First(x => x <= 0.5f)
                             .Subscribe(value => this.CharacterController.ChatacterPlayAnimationEvent(0));
                     });

                 this.UIManager.CloseCharacterSelectionWindow.First()
                     .Subscribe(_ => this.OnCloseCharacterSelectionWindow())
                     .AddTo(this);
                 // Deactivating and reactivating re-runs OnDisable and OnEnable on the manipulator
                 // and its children after setup.
                 this._brushManipulator.gameObject.SetActive(false);
                 this._brushManipulator.gameObject.SetActive(true);

                 this._characterEventsListener = this.CharacterController.gameObject.AddComponent<AnimationEventsListener>();
                 // Both events are timed back from the clip's end: for a 4 s "freeze_action" clip
                 // they fire at 1.5 s and 3.9 s.
                 float finishActionClipLength = this.CharacterController.GetAnimationClipLength("freeze_action");
                 this._characterEventsListener.AddAnimationEvent("freeze_action", finishActionClipLength - 2.5f, () =>
                 {
                     AudioManager.PlaySound("S0010");
                     this._minigameInformer.PlayFinishAnimation();
                 });
                 this._characterEventsListener.AddAnimationEvent("freeze_action", finishActionClipLength - 0.1f, () =>
                 {
                     this.CharacterController.ChatacterPlayAnimationFinish();
                     this.OnFinishReady();
                 });

                 // Each finished tutorial swipe applies help again, so the swipe tutorial
                 // restarts.
                 TutorialWindow.SwipeFinished
                     .Do(_ => this.ApplyHelp())
                     .Subscribe()
                     .AddTo(this);

                 observer.OnNext("Minigame prepared!");
                 observer.OnCompleted();
                 return Disposable.Empty;
             });
        }

        private void OnCloseCharacterSelectionWindow()
        {
            RandomTransitionAnimator[] animator = this.MinigameObject.GetComponentsInChildren<RandomTransitionAnimator>();
            if (animator.Length != 0)
            {
                foreach (var grassAnimator in animator)
                {
                    grassAnimator.StartTransition();
                }
            }
        }

        /// <summary>
        /// Runs for each progress update whatever its value, resetting help and playing the sound.
        /// </summary>
        private void CheckProgress(float progress)
        {
            this.ResetHelp();
            AudioManager.PlaySoundExclusive("S0028");
        }

        /// <summary>
        /// Collects the world positions of the mask's tutorial checkpoints and appends the first
        /// again so the swipe path closes: A, B, C becomes A, B, C, A. At least one checkpoint is
        /// required, or reading the first throws.
        /// </summary>
        protected override void ApplyHelp()
        {
            List<Vector3> checkpointPositions = new List<Vector3>();
            for (int index = 0; index < this._textureMaskObject.TutorialCheckpoints.Count; index++)
            {
                checkpointPositions.Add(this._textureMaskObject.TutorialCheckpoints[index].position);
            }

            checkpointPositions.Add(checkpointPositions[0]);
            this.TutorialWindow.StartSwipeTutorial(checkpointPositions);
        }

        public override void ClearResources()
        {
            this._minigameInformer.Dispose();

            // The manipulator is disposed before its GameObject is destroyed, while its camera and
            // texture references are still set.
            this._brushManipulator.Dispose();
            Destroy(this._brushManipulator.gameObject);
            base.ClearResources();
        }

        #endregion
    }
}
