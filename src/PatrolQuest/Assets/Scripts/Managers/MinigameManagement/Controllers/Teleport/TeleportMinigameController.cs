/*
 * Runs a minigame where each tap on a clickable item teleports it to the next stored position and
 * the character follows, until the list is used up and the next tap plays a finish sequence.
 * Preparation loads two effect prefabs, hands them to the item and character controllers, and
 * completes once both loads have emitted. A busy flag drops taps during a teleport and is cleared
 * only after both the item and the character report their animation finished. When the gate option
 * is set, finishing fades the item out and opens the gate before reporting ready.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.NatureControl;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.ThermalScaner;
using System;
using DG.Tweening;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Teleport
{
    [MinigameType(MinigameTypes.Teleport)]
    public class TeleportMinigameController : AbstractMinigameController<CharacterTeleportController>
    {
        /// <summary>
        /// Targets are consumed from the front, one per tap; with three entries, the fourth tap
        /// plays the finish. Nothing here fills the list.
        /// </summary>
        public List<RandomTeleportPosition> _currentTeleportposition = new List<RandomTeleportPosition>();

        /// <summary>
        /// When set, preparation takes the Animator on the minigame object, and finishing runs the
        /// key fade and gate opening instead of reporting ready at once.
        /// </summary>
        [SerializeField]
        private bool _isGate = false;

        /// <summary>
        /// Set once the finish starts and never cleared, so every later tap returns early.
        /// </summary>
        bool _isInputBlocked = false;

        private ObjectTeleportController _objectTeleportController;
        /// <summary>
        /// Parent position of the character, captured when its effect loads; the finish sends the
        /// character back here.
        /// </summary>
        private Vector3 _charcterDefaultPosition;
        private PillarNatureControlInformer _pillar;
        private Animator _gateAnimator;
        private TeleportObjectEndPosition _endPositionTrigger;
        /// <summary>
        /// True from a tap until both the item and the character finish their teleport animations.
        /// </summary>
        private bool _isInProgress = false;

        protected override IObservable<string> PrepareMinigame()
        {
            return Observable.Create<string>(observer =>
            {
                if (_isGate)
                {
                    _gateAnimator = this.MinigameObject.transform.GetComponent<Animator>();
                }

                _endPositionTrigger = this.MinigameObject.transform.GetComponentInChildren<TeleportObjectEndPosition>();
                if (_endPositionTrigger == null)
                {
                    Debug.LogError("ObjectEndPositionTrigger not found");
                }

                _objectTeleportController = transform.GetComponentInChildren<ObjectTeleportController>();
                // Tap handler; ClearResources detaches it again.
                _objectTeleportController.OnClick += TeleportObject;

                _pillar = this.MinigameObject.transform.GetComponent<PillarNatureControlInformer>();

                // With a pillar on the minigame object, the item starts at the pillar's teleport
                // object and the pillar object stays hidden until ClearResources shows it again.
                if (_pillar != null)
                {
                    _objectTeleportController.transform.position = _pillar.TeleportObject.transform.position;

                    _pillar.ShowPillarObject(false);
                }

                // Re-shows the tap hint each time a tutorial tap finishes.
                TutorialWindow.TapFinished.Subscribe((_) =>
                {
                    ApplyHelp();

                }).AddTo(this);

                // Receives one true per loaded prefab; the Skip(1) below lets only the second
                // emission complete preparation, so both loads must succeed.
                Subject<bool> itemAnimDic = new Subject<bool>();

                LoadObject("Minigames/Common/TeleportItem", itemAnimDic, (teleportFx) => { 
                    _objectTeleportController.InitTeleportFx(teleportFx,_isGate); 
                });
                LoadObject("Minigames/Common/Varya_TeleportItem", itemAnimDic, (varaTeleportFx) => {
                    CharacterController.InitTeleportFx(varaTeleportFx);
                    _charcterDefaultPosition = CharacterController.transform.parent.transform.position;
                });

                // Returning this subscription means disposing the preparation also stops the wait.
                return itemAnimDic.Skip(1).Subscribe(_ =>
                {
                    observer.OnNext("Minigame prepared");
                    observer.OnCompleted();
                });
            });
        }

        protected override void ApplyHelp()
        {
            base.ApplyHelp();
            // Points the quadruple-tap hint at the item's current screen position.
            TutorialWindow.StartQuadrupleTapTutorial(Camera.main.WorldToScreenPoint(_objectTeleportController.transform.position));
        }

        private void LoadObject(string path ,Subject<bool> subject, Action<GameObject> onLoad)
        {
            // Signals the shared subject before calling onLoad. A missing prefab only logs an
            // error and sends nothing, so the counting subject never reaches its second value.
            ResourceManager.LoadResourceAsync<GameObject>(path)
                     .Subscribe((patrolPrefab) =>
                     {
                         if (patrolPrefab)
                         {
                             subject.OnNext(true);
                             onLoad(patrolPrefab);
                         }
                         else
                         {
                             Debug.LogError("Prefab not found. Game Failed");
                         }
                     }).AddTo(this);
        }

        /// <summary>
        /// Editor context-menu helper that calls ShowPosition on every RandomTeleportPosition under
        /// this controller's own transform, not under the minigame object.
        /// </summary>
        [ContextMenu("ShowRandomPosition")]
        private void ShowRandomPosition()
        {
            RandomTeleportPosition[] curr = this.transform.GetComponentsInChildren<RandomTeleportPosition>();

            foreach (var item in curr)
            {
                item.ShowPosition();
            }
        }

        private void TeleportObject()
        {
            // Help is reset on every tap, even one that is then ignored.
            ResetHelp();
            if (_isInProgress || _isInputBlocked)
            {
                return;
            }

            _isInProgress = true;

            // Completion gate for this tap: Skip(1) waits for both the item's and the character's
            // first finished-animation event before clearing the busy flag.
            Subject<bool> endAnimation = new Subject<bool>();
            endAnimation.Skip(1).Subscribe(_ =>
            {
                _isInProgress = false;
            });

            _objectTeleportController.AnimationFinishedObservable.First().Subscribe(_=>
            {
                endAnimation.OnNext(true);
            });

            CharacterController.AnimationFinishedObservable.First().Subscribe(_ =>
            {
                endAnimation.OnNext(true);
            });

            // An empty list means all targets were used, so this tap starts the finish and blocks
            // further input. The gate subscriptions above are still made on this path.
            if (_currentTeleportposition.Count == 0)
            {
                PlayFinish();
                _isInputBlocked = true;
                return;
            }

            AudioManager.PlaySound("S0021");

            // Takes and removes the first entry, so targets are visited in list order.
            var toPos = _currentTeleportposition[0];
            _currentTeleportposition.Remove(toPos);

            _objectTeleportController.TeleportObject(toPos.transform.position);

            // The character is sent to wherever the item controller's transform is after the item
            // teleport call.
            CharacterController.CharacterTeleport(_objectTeleportController.transform.position);
        }

        private void PlayFinish()
        {
            StopHelp();

            // The item heads to the end marker and the character to its saved default position;
            // two seconds later both play their end part.
            _objectTeleportController.PlayFinishTeleportStart(_endPositionTrigger.transform.position);
            CharacterController.PlayFinishTeleportStart(_charcterDefaultPosition);

            Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ =>
            {
                _objectTeleportController.PlayFinishTeleportEnd();
                CharacterController.PlayFinishTeleportEnd();
            });

            // When the item's next animation finishes, the character plays its finish animation,
            // and the result is reported either directly or through the gate sequence.
            _objectTeleportController.AnimationFinishedObservable.First().Subscribe(_ =>
            {
                CharacterController.ChatacterPlayAnimationFinish();

                if (!_isGate)
                {
                    OnFinishReady();
                }
                else
                {
                    GateAnimationLogic();
                }
            });
        }

        private void GateAnimationLogic()
        {
            // The key fades over one second while the gate opens after half a second, so the fade
            // is still running when ready is reported. OnFinishReady runs even without a gate
            // animator.
            AnimateKeyAlpha();
            Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_finish =>
            {
                if (_gateAnimator != null)
                {
                    AudioManager.PlaySound("S0053");
                    _gateAnimator.SetTrigger("Open");
                }

                OnFinishReady();

            }).AddTo(this.gameObject);
        }

        private void AnimateKeyAlpha()
        {
            SpriteRenderer keyImage = _objectTeleportController.transform.GetComponent<SpriteRenderer>();
            Color endPoint = keyImage.color;
            endPoint.a = 0;
            // Only alpha goes to zero; the current RGB is kept.
            keyImage.DOColor(endPoint, 1f);
        }

        public override void ClearResources()
        {
            // Undoes preparation: detaches the tap handler, plays the gate exit trigger and shows
            // the pillar object again.
            _objectTeleportController.OnClick -= TeleportObject;

            if (_gateAnimator != null)
            {
                _gateAnimator.SetTrigger("Exit");
            }

            if (_pillar != null)
            {
                _pillar.ShowPillarObject(true);
            }

            base.ClearResources();
        }
    }
}
