/*
 * Runs a brush minigame: a brush manipulator is placed on the overlay canvas, and a texture mask
 * prefab chosen from save progress is placed horizontally in line with the informer's symbol.
 * Brush progress restarts help and plays a sound. The first value above the win threshold disables
 * the symbol and triggers the character's event animation; once the symbol fill drops to 0.3 or
 * below, the informer plays its finish. An event near the end of the character's action clip fires
 * Finish and OnFinishReady.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.NatureControl
{
    using System;
    using System.Collections.Generic;
    using UniRx;
    using UnityEngine;

    using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
    using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Common;
    using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
    using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Freezing;
    using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;

    /// <summary>
    /// NatureControl minigame controller.
    /// </summary>
    [MinigameType(MinigameTypes.NatureControl)]
    public class NatureControlMinigameController : AbstractMinigameController<MinigameCharacterController>
    {
        #region Unity Editor
        [SerializeField]
        private List<TextureMaskObject> _textureMaskObjects;
        #endregion

        [SerializeField]
        private FreezingMinigameBrushManipulator _brushManipulatorPrefab;

        private TextureMaskObject _textureMaskObject;

        private AnimationEventsListener _characterEventsListener;

        private FreezingMinigameBrushManipulator _brushManipulator;

        private NatureControlMinigameInformer _minigameInformer;

        /// <summary>
        /// Minigame preparation.
        /// </summary>
        protected override IObservable<string> PrepareMinigame()
        {
            return Observable.Create<string>(observer =>
            {
                var canvas = UIManager.GetCanvas<MainOverlayCanvas>().Canvas;

                this._brushManipulator = UnityEngine.Object.Instantiate<FreezingMinigameBrushManipulator>(this._brushManipulatorPrefab);
                this._brushManipulator.Attacher.AttachTo(canvas.transform);
                this._brushManipulator.transform.SetAsFirstSibling();

                this._minigameInformer = this.MinigameObject.GetComponent<NatureControlMinigameInformer>();
                this._minigameInformer.Init();

                // Save data picks which mask prefab to use, given how many are configured.
                int index = SaveData.LevelProgress.GetAvailableMinigameIndex(MinigameTypes.NatureControl, _textureMaskObjects.Count);

                var instantiatedMaskObject = Instantiate(_textureMaskObjects[index]);
                instantiatedMaskObject.transform.SetParent(this._brushManipulator.transform);

                this._textureMaskObject = instantiatedMaskObject.GetComponent<TextureMaskObject>();

                // The symbol's screen-space x becomes the mask's world x on the overlay canvas;
                // zeroing local y and z afterwards keeps only the horizontal alignment.
                var touchLeftBorderXPos = Camera.main.WorldToScreenPoint(this._minigameInformer.ObjectPosition).x;

                this._textureMaskObject.transform.position = new Vector3(touchLeftBorderXPos, 0.0f, 0.0f);

                this._textureMaskObject.transform.localPosition = new Vector3(
                    this._textureMaskObject.transform.localPosition.x, 0.0f, 0.0f);

                this._textureMaskObject.transform.localScale = Vector3.one;

                this._brushManipulator.Init(this._textureMaskObject, GetCharacterType());

                // Do passes every progress value to CheckProgress, while First makes the win run
                // once, on the first value strictly above the threshold; with a threshold of 0.8,
                // 0.8 would not win but 0.81 would.
                this._brushManipulator.OnProgressChanged
                    .Do(this.CheckProgress)
                    .First(x => x > GlobalConfig.FreezingGameWinConditionValue)
                    .Subscribe(_ =>
                    {
                        this.StopHelp();

                        this._textureMaskObject.DisableSymbol();

                        // First fires on the first fill value at or below 0.3, which starts the
                        // informer's finish animation.
                        _textureMaskObject.SymbolFillObservable                        
                            .First(x => x <= 0.3f)
                            .Subscribe(value =>
                            {
                                this._minigameInformer.PlayFinishAnimation();
                            });

                        this.CharacterController.ChatacterPlayAnimationEvent();

                        AudioManager.PlaySound("S0067");
                    });

                // Toggling runs the brush's OnDisable and OnEnable again, after Init and the
                // subscription above.
                this._brushManipulator.gameObject.SetActive(false);
                this._brushManipulator.gameObject.SetActive(true);

                this._characterEventsListener = this.CharacterController.gameObject.AddComponent<AnimationEventsListener>();

                var clipTime = this.CharacterController.GetAnimationClipLength("Masha_animalControl_action");
                // The event fires 0.5 s before the clip ends, so a 3.0 s clip signals at 2.5 s.
                this._characterEventsListener.AddAnimationEvent("Masha_animalControl_action", clipTime - 0.5f, () =>
                {
                    this.CharacterController.ChatacterPlayAnimationFinish();

                    this.OnFinishReady();
                });

                TutorialWindow.SwipeFinished.Subscribe(_ => this.ApplyHelp()).AddTo(this);

                observer.OnNext("Minigame prepared!");
                observer.OnCompleted();
                return Disposable.Empty;
            });
        }

        private void CheckProgress(float progress)
        {
            this.ResetHelp();
            AudioManager.PlaySoundExclusive("S0028");
        }

        protected override void ApplyHelp()
        {
            base.ApplyHelp();

            var tutorialPoses = new List<Vector3>();
            // Collects the mask's checkpoints in order and repeats the first to close the loop, so
            // A, B, C becomes A, B, C, A; at least one checkpoint is needed.
            for (int i = 0; i < this._textureMaskObject.TutorialCheckpoints.Count; i++)
            {
                tutorialPoses.Add(this._textureMaskObject.TutorialCheckpoints[i].position);
            }
            tutorialPoses.Add(tutorialPoses[0]);

            TutorialWindow.StartSwipeTutorial(tutorialPoses);
        }

        /// <summary>
        /// Clear minigame resources.
        /// </summary>
        public override void ClearResources()
        {
            // The mask instance is a child of the brush, so destroying the brush removes it too.
            this._brushManipulator.Dispose();
            this._minigameInformer.Dispose();

            UnityEngine.Object.Destroy(this._brushManipulator.gameObject);
            base.ClearResources();
        }
    }
}
