/*
 * Hides the win effect once its particle system stops, then teleports a pillar object to a win
 * position and signals the end through the inherited animation-finished subject. Awake records the
 * object's starting local position, and OnEnable restores it each time the component is enabled.
 * PlayFinishAnimation places and shows WinFXObject. Update watches that object, and when _fxPS has
 * stopped it hides the effect and starts StartTeleportSequence. That sequence chains four steps,
 * and each step waits for the next AnimationEventObservable signal from the teleport effect
 * controller before the chain moves on.
 */
using System;
using DRARITEC.Generic.Extensions;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Teleport;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.NatureControl
{
    public class PillarNatureControlInformer : NatureControlMinigameInformer
    {
        [SerializeField] private Transform _teleportObject;
        [SerializeField] private TeleportFXController _teleportFXController;
        [SerializeField] private Transform _winPosition;
        
        /// <summary>
        /// Captured in Awake before any move, so OnEnable can undo the relocation that
        /// RepositionObject applied in an earlier run.
        /// </summary>
        private Vector3 _objectOriginalPosition;

        private KittyTeleportController _kittyTeleoortController;

        public Transform TeleportObject { get { return _teleportObject; } }
        
        public override void Awake()
        {
            base.Awake();
            _objectOriginalPosition = _teleportObject.localPosition;
            
            // May find nothing, which is why RepositionObject checks for null before calling
            // SetFunny.
            _kittyTeleoortController = TeleportObject.GetComponentInChildren<KittyTeleportController>();
        }

        protected override void OnEnable()
        {
            // Restored before base.OnEnable runs, so the base logic sees the object visible and at
            // its starting spot.
            _teleportObject.localPosition = _objectOriginalPosition;
            _teleportObject.gameObject.SetActive(true);
            
            base.OnEnable();
        }

        public void ShowPillarObject(bool show)
        {
            _teleportObject.gameObject.SetActive(show);
        }
        
        public override void PlayFinishAnimation()
        {
            WinFXObject.transform.position = _teleportObject.position;
            WinFXObject.SetActive(true);
        }

        private void StartTeleportSequence()
        {
            // The order is: effect at the current spot, then the object hidden and moved to the
            // win spot, then the effect at the win spot, then the object shown there. ContinueWith
            // builds each step only after the previous step's First() value arrives, so each move
            // happens as soon as the prior event fires.
            Teleport(_teleportObject.localPosition)
                .ContinueWith(_ => RepositionObject(_winPosition.localPosition, false))
                .ContinueWith(_ => Teleport(_winPosition.localPosition))
                .ContinueWith(_ => RepositionObject(_winPosition.localPosition, true))
                .ContinueWith(_ =>
                {
                    // The subject is completed right after its one value, so the finish is
                    // reported a single time.
                    _animationFinishedSubject.OnNext(Unit.Default);
                    _animationFinishedSubject.OnCompleted();
                    return Observable.Empty<Unit>();
                })
                .Subscribe();
        }

        private IObservable<Unit> Teleport(Vector3 fromPosition)
        {
            // Moving and activating the effect happen on subscription, not when Teleport is
            // called, so nothing plays until the chain reaches this step.
            return _teleportFXController.AnimationEventObservable
                .First()
                .DoOnSubscribe(() =>
                {
                    _teleportFXController.transform.localPosition = fromPosition;
                    _teleportFXController.Activate();
                });
        }

        private IObservable<Unit> RepositionObject(Vector3 newPosition, bool isEnabling)
        {
            return _teleportFXController.AnimationEventObservable
                .First()
                .DoOnSubscribe(() =>
                {
                    _teleportObject.localPosition = newPosition;
                    _teleportObject.gameObject.SetActive(isEnabling);
                    // Hiding the object (isEnabling false) is the moment SetFunny is called on the
                    // optional controller.
                    if (!isEnabling && _kittyTeleoortController != null)
                    {
                        _kittyTeleoortController.SetFunny();
                    }
                });
        }
        
        private void Update()
        {
            // Polls only while the win effect is visible. Hiding the effect as soon as it stops
            // makes later frames return here, so the sequence starts once.
            if (WinFXObject.activeSelf == false)
                return;
            
            if (_fxPS.isStopped)
            {
                WinFXObject.SetActive(false);
                StartTeleportSequence();
            }
        }

    }
}
