/*
 * Stages the hidden object's exit in the magnifier minigame and reports its progress to the
 * controller through two subjects. InitObject positions the object and creates fresh subjects, so
 * it must run before PlayFinishAnimation. The exit chains four waits on the teleport effect's
 * animation events. It plays the effect at the object, hides the object and moves it to the win
 * position, signals teleported-out, then plays the effect at the win position. Finally it shows
 * the object there, optionally fades it and signals that the animation is finished.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Magnifier
{
    using System;
    using System.Collections.Generic;
    using DG.Tweening;
    using UniRx;
    using UnityEngine;

    public class MagnifierMinigameInformer : AbstractMinigameInformer
    {
        [SerializeField]
        private Transform _teleportObject;

        [SerializeField]
        private TeleportFXController _teleportFXController;

        [SerializeField]
        private Transform _winPosition;

        [SerializeField]
        private List<Transform> _hiddenObjectPositions;

        [SerializeField]
        private bool _isFinishFade;

        [SerializeField]
        private string _startGameTrigger = "Start";

        [SerializeField]
        private Animator _objectAnimator;

        private Animator _gameObjectAnimator;

        private SpriteRenderer _teleportObjectRenderer;

        protected Subject<Unit> _objectTeleportedOutSubject;

        /// <summary>
        /// Random.Range with ints excludes the upper bound, so any index from 0 to Count - 1 can
        /// come back; an empty list throws on indexing.
        /// </summary>
        public Vector3 RandomPosition => _hiddenObjectPositions[UnityEngine.Random.Range(0, _hiddenObjectPositions.Count)].position;

        public IObservable<Unit> ObjectTeleportedOutObservable => this._objectTeleportedOutSubject;

        public override void Awake()
        {
            base.Awake();

            _teleportObjectRenderer = _teleportObject.GetComponent<SpriteRenderer>();
            _gameObjectAnimator = GetComponent<Animator>();

            // Awake caches the renderer before OnEnable uses it on the first enable.
            _teleportObjectRenderer.color = Color.white;
        }

        private void OnEnable()
        {
            this._teleportObject.gameObject.SetActive(false);
            // Restores full opacity after an earlier finish fade and keeps the object hidden until
            // the exit sequence shows it.
            _teleportObjectRenderer.color = new Color(1f,1f,1f,1f);
        }

        public void InitObject(GameObject obj, Vector3 position)
        {
            if (_objectAnimator != null)
                _objectAnimator.SetTrigger(_startGameTrigger);

            // Puts the effect on the hidden object's layer; PlayFinishAnimation resets it to layer
            // 0 before the second teleport.
            this._teleportFXController.gameObject.layer = obj.layer;
            // Keeps the teleport object's own z and takes only x and y from the chosen spot.
            _teleportObject.position = new Vector3(position.x, position.y, _teleportObject.position.z);

            // New subjects each round, because PlayFinishAnimation completes them.
            this._objectTeleportedOutSubject = new Subject<Unit>();
            this._animationFinishedSubject = new Subject<Unit>();
        }

        public Sprite GetMinigameObjectSprite()
        {
            var teleportObjRenderer = _teleportObject.GetComponent<SpriteRenderer>();
            return teleportObjRenderer.sprite;
        }

        public override void PlayFinishAnimation()
        {
            // ContinueWith subscribes each step only after the previous one completes, and
            // DoOnSubscribe acts at that moment. Effect event 1 leads to the object being hidden
            // at the win position. Event 2 signals teleported-out and starts the second effect.
            // Event 3 shows the object, and event 4 finishes the sequence.
            this.Teleport(_teleportObject.localPosition)
                .ContinueWith(_ => this.RepositionObject(_winPosition.localPosition, false))
                .ContinueWith(_ =>
                {
                    this._objectTeleportedOutSubject.OnNext(Unit.Default);
                    this._objectTeleportedOutSubject.OnCompleted();
                    this._teleportFXController.gameObject.layer = 0;

                    return this.Teleport(_winPosition.localPosition);
                })
                .ContinueWith(_ => this.RepositionObject(_winPosition.localPosition, true))
                .ContinueWith(_=>
                {
                    this.TriggerObjectMinigameFinish();
                    this._animationFinishedSubject.OnNext(Unit.Default);
                    this._animationFinishedSubject.OnCompleted();

                    return Observable.Empty<Unit>();
                })
                .Subscribe();
        }

        private IObservable<Unit> Teleport(Vector3 fromPosition)
        {
            // First completes after one animation event, which lets the chain move to its next
            // step.
            return this._teleportFXController.AnimationEventObservable
                .First()
                .DoOnSubscribe(() =>
                {
                    this._teleportFXController.transform.localPosition = fromPosition;
                    this._teleportFXController.Activate();
                });
        }

        private IObservable<Unit> RepositionObject(Vector3 newPosition, bool isEnabling)
        {
            return this._teleportFXController.AnimationEventObservable
                .First()
                .DoOnSubscribe(() =>
                {
                    this._teleportObject.localPosition = newPosition;
                    this._teleportObject.gameObject.SetActive(isEnabling);
                });
        }

        private void TriggerObjectMinigameFinish()
        {
            if (!this._isFinishFade)
            {
                return;
            }

            // Fades alpha from its current value to 0 over one second, then fires Open on this
            // object's own animator. The animation-finished subject fires right after starting the
            // fade, without waiting for it.
            DOTween.To(() => _teleportObjectRenderer.color.a, value => _teleportObjectRenderer.color = new Color(1f, 1f, 1f, value), 0f, 1f).OnComplete(delegate
            {
                _gameObjectAnimator.SetTrigger("Open");
            });
        }
    }
}
