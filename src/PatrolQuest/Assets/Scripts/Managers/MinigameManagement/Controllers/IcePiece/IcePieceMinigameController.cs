/*
 * Runs the ice piece minigame. `PrepareMinigame` activates the informer on the minigame object,
 * wires the drag piece, character and UI subscriptions, and loads the teleport effect, reporting
 * "prepared" only once that prefab loads. Closing character selection starts the character
 * animation, whose event plays a sound and the teleport effect that fades the piece in. The first
 * fade shows the dash hint; pressing hides it and releasing schedules it again. When the piece
 * enters the informer's trigger it is locked, moved to the end point, and the minigame finishes.
 */
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Puzzle;
using UniRx;
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.IcePiece
{
    [MinigameType(MinigameTypes.IcePiece)]
    public class IcePieceMinigameController : AbstractMinigameController<MinigameIcePieceCharacterController>
    {
        private IcePieceDragElement _icePiece;
        private IcePieceMinigameInformer _icePieceMinigameInformer;
        /// <summary>
        /// Read from the minigame object itself and may be null; then no gate sound plays and no
        /// "Open" trigger fires.
        /// </summary>
        private Animator _gateAnimator;

        protected override IObservable<string> PrepareMinigame()
        {
            return Observable.Create<string>(observer =>
            {
                _gateAnimator = this.MinigameObject.GetComponent<Animator>();
                _icePieceMinigameInformer = this.MinigameObject.transform.GetComponentInChildren<IcePieceMinigameInformer>();
                _icePieceMinigameInformer.ActivateInformer();
                // The piece is searched under this controller's transform, not under the minigame
                // object.
                _icePiece = transform.GetComponentInChildren<IcePieceDragElement>();

                //subscribe on drag events
                _icePiece.OnCollise.Subscribe(trigger =>
                {
                    OnDragElementTriggerEnter(trigger);
                });

                // `First` keeps only the first fade completion, although `ShowIceSubject` fires
                // once per sprite.
                _icePiece.ShowIceSubject.First().Subscribe(_ =>
                {
                    ApplyHelpDash();                    
                });

                CharacterController.AnimationEventObservable.Subscribe(_ =>
                {
                    AudioManager.PlaySound("S0011");
                    _icePiece.PlayFxTeleportAnimation();
                });

                // Runs once and is disposed with this controller.
                UIManager.CloseCharacterSelectionWindow.First().Subscribe(_ =>
                {
                    CharacterController.ChatacterPlayAnimationEvent(0);
                }).AddTo(this);

                _icePiece.MouseDownObservable.Do(_ =>
                {
                    AudioManager.PlayLooped("S0028");
                    ResetHelpDush();
                }).Subscribe();

                _icePiece.MouseUpObservable.Do(_ =>
                {
                    // Each release schedules its own timer using this minigame type's help delay.
                    // Timers left over after the piece is placed do nothing, because
                    // `ApplyHelpDash` returns once `isDrag` is false.
                    Observable.Timer(TimeSpan.FromSeconds(GlobalConfig.MinigameHelpSettings[MinigameType].MinigameHelpDelay)).Subscribe(hlp =>
                    {
                        ApplyHelpDash();
                    });
                    AudioManager.StopLooped("S0028");
                }).Subscribe();

                // Links preparation to the prefab load: "prepared" is emitted on the first value
                // the subject gets. If the prefab is missing, only an error is logged and
                // preparation never completes.
                Subject<bool> subject = new Subject<bool>();

                LoadPrefab("Minigames/Common/FX_TeleportIce", subject, (teleportFx) =>
                {
                    _icePiece.InitTeleportFx(teleportFx);
                });

                return subject.Subscribe(_ =>
                {
                    //Set minigame prepared, ready to start
                    observer.OnNext("Minigame prepared");
                    observer.OnCompleted();
                });               
            });
        }

        /// <summary>
        /// The subject is notified before `onLoad` runs, so "prepared" is reported before the
        /// teleport effect is instantiated.
        /// </summary>
        private void LoadPrefab(string path, Subject<bool> subject, Action<GameObject> onLoad)
        {
            ResourceManager.LoadResourceAsync<GameObject>(path).Subscribe(prefab =>
            {
                if (prefab)
                {
                    subject.OnNext(true);
                    onLoad.Invoke(prefab);
                }
                else
                {
                    Debug.LogError("Prefab not found. Game Failed");
                }

            }).AddTo(this);
        }

        /// <summary>
        /// Only a collider whose game object name equals the informer's counts as reaching the
        /// target.
        /// </summary>
        private void OnDragElementTriggerEnter(GameObject trigger)
        {
            //  Stop enter in not needed collider
            if (trigger.name != _icePieceMinigameInformer.gameObject.name)
            {
                return;
            }

            ResetHelpDush();

            // Cleared before the half-second move, so mouse input and help timers are ignored
            // while the piece travels.
            _icePiece.isDrag = false;

            _icePiece.transform.DOMove(_icePieceMinigameInformer.EndTrigger.transform.position, .5f).OnComplete(() =>
            {

                //Play casting element sound
                AudioManager.PlaySound("S0012");

                if (this.MinigameObject.name.ToLower().Contains("gate"))
                {
                    AudioManager.PlaySound("S0062");
                }

                OnFinishElement();
            });
        }

        /// <summary>
        /// Plays the character's finish animation, hides the piece's optional element and parents
        /// the piece to the end point. It then opens the gate if present, fires the informer's
        /// "Activate" trigger, stops the drag sound, and reports the minigame finished.
        /// </summary>
        private void OnFinishElement()
        {
            CharacterController.ChatacterPlayAnimationFinish();
            _icePiece.HideIcePieceElement();
            _icePiece.transform.SetParent(_icePieceMinigameInformer.EndTrigger);
            transform.localPosition = Vector3.zero;

            if (_gateAnimator != null)
            {
                AudioManager.PlaySound("S0053");
                _gateAnimator.SetTrigger("Open");
            }

            _icePieceMinigameInformer.SetAnimatorTrigger();

            AudioManager.StopLooped("S0028");

            OnFinishReady();
        }

        /// <summary>
        /// Runs the base help, then `StopHelp`. The dash hint is shown only through
        /// `ApplyHelpDash`.
        /// </summary>
        protected override void ApplyHelp()
        {
            base.ApplyHelp();
            StopHelp();            
        }

        /// <summary>
        /// Shows the dash on both the piece and the informer, but only while the piece can still be
        /// dragged.
        /// </summary>
        public void ApplyHelpDash()
        {
            if (!_icePiece.isDrag)
            {
                return;
            }

            _icePiece.ShowDash(true);
            _icePieceMinigameInformer.ShowDash(true);
        }

        private void ResetHelpDush()
        {
            _icePiece.ShowDash(false);
            _icePieceMinigameInformer.ShowDash(false);
        }

        /// <summary>
        /// Deactivating the informer restores its hidden sprites and disables its trigger before
        /// the piece object is destroyed.
        /// </summary>
        public override void ClearResources()
        {
            _icePieceMinigameInformer.DeactivateInformer();
            Destroy(_icePiece.gameObject);
            base.ClearResources();
        }
    }
}
