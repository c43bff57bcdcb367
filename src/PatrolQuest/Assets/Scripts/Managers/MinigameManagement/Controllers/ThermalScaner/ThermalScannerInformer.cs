/*
 * Holds the scene references for the scanner minigame and runs its finish sequence. Awake collects
 * candidate spots from the children of a root transform, and RandomPosition picks one of them.
 * PlayFinishAnimation chains steps that each wait for the next event of the teleport effect. The
 * effect plays at the object, the object is hidden and moved to the win position, and
 * teleported-out is signalled; then the effect plays again at the win position, the object
 * reappears, and animation-finished is signalled. InitObject must run first, since it creates both
 * subjects.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Teleport;
using System.Collections.Generic;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.ThermalScaner
{
    public class ThermalScannerInformer : AbstractMinigameInformer
    {
        [SerializeField] private Transform _teleportObject = null;
        [SerializeField] private TeleportFXController _teleportFXController = null;
        [SerializeField] private Transform _winPosition = null;
        [SerializeField] private Transform _hiddenObjectsPositionsRoot = null;
        [SerializeField] private Sprite _bubbleSprite = null;
        [SerializeField] private Animator _npcAnimator = null;

        private List<Transform> _hiddenObjectPositions;

        private KittyTeleportController _catController;

        public Sprite BubbleSprite
        {
            get
            {
                return _bubbleSprite;
            }
        }

        protected UniRx.Subject<Unit> _objectTeleportedOutSubject;

        public Vector3 RandomPosition
        {
            // Random.Range with ints excludes the upper bound, so any child index can come back.
            // The root needs at least one child: Random.Range(0, 0) returns 0, and index 0 of an
            // empty list throws.
            get { return _hiddenObjectPositions[Random.Range(0, _hiddenObjectPositions.Count)].position; }
        }

        public IObservable<Unit> ObjectTeleportedOutObservable
        {
            get { return _objectTeleportedOutSubject; }
        }

        public override void Awake()
        {
            _hiddenObjectPositions = new List<Transform>();

            // Only direct children, in hierarchy order.
            for (int i = 0; i < _hiddenObjectsPositionsRoot.childCount; i++)
            {
                _hiddenObjectPositions.Add(_hiddenObjectsPositionsRoot.GetChild(i));
            }
            _catController = _teleportObject.GetComponentInChildren<KittyTeleportController>();

            base.Awake();
        }

        private void OnEnable()
        {
            // Hides the teleport object whenever this informer is enabled, until the finish shows
            // it.
            _teleportObject.gameObject.SetActive(false);
        }

        public void InitObject(GameObject obj, Vector3 position)
        {
            // The effect takes the hidden object's layer so the scanner camera culls both alike;
            // the finish later resets it to layer 0.
            _teleportFXController.gameObject.layer = obj.layer;
            // Keeps the teleport object's own z and takes only x and y.
            _teleportObject.position = new Vector3(position.x, position.y, _teleportObject.position.z);
            // Fresh subjects on each init, since the finish completes them.
            _objectTeleportedOutSubject = new UniRx.Subject<Unit>();
            _animationFinishedSubject = new UniRx.Subject<Unit>();
        }

        public override void PlayFinishAnimation()
        {
            // Each effect run yields two events. The first run's halfway event hides the object at
            // the win position. Its end event signals teleported-out and starts the second run.
            // That run's halfway event shows the object there, and its end event fires the NPC
            // trigger and animation-finished.
            Teleport(_teleportObject.localPosition)
                                .ContinueWith((_) =>
                                {
                                    return RepositionObject(_winPosition.localPosition, false);
                                })
                                .ContinueWith((_) =>
                                {
                                    _objectTeleportedOutSubject.OnNext(Unit.Default);
                                    _objectTeleportedOutSubject.OnCompleted();
                                    // Back to layer 0 for the second run at the win position.
                                    _teleportFXController.gameObject.layer = 0;
                                    return Teleport(_winPosition.localPosition);
                                }).ContinueWith((_) =>
                                {
                                    return RepositionObject(_winPosition.localPosition, true);
                                })
                                .ContinueWith((_) =>
                                {

                                    if (_npcAnimator != null)
                                    {
                                        _npcAnimator.SetTrigger("Finish");
                                    }

                                    _animationFinishedSubject.OnNext(Unit.Default);
                                    _animationFinishedSubject.OnCompleted();

                                    return Observable.Empty<Unit>();
                                })
                                .Subscribe();
        }

        private IObservable<Unit> Teleport(Vector3 fromPosition)
        {
            // Moves and activates the effect only when the chain subscribes, then emits the
            // effect's first event; calling the method alone does nothing.
            return _teleportFXController.AnimationEventObservable.First().DoOnSubscribe(() =>
            {
                _teleportFXController.transform.localPosition = fromPosition;
                _teleportFXController.Activate();
            });
        }

        private IObservable<Unit> RepositionObject(Vector3 newPosition, bool isEnabling)
        {
            // Applies the move and the visibility change at subscription, then waits for the
            // effect's next event without activating it again.
            return _teleportFXController.AnimationEventObservable.First().DoOnSubscribe(() =>
            {
                _teleportObject.localPosition = newPosition;
                _teleportObject.gameObject.SetActive(isEnabling);
                if (isEnabling && _catController != null)
                {
                    _catController.SetFunny();
                }
            });
        }
    }
}
