/*
 * Scene side of the light minigame. When enabled, it shows either the fog or the darkness entity,
 * picking one at random when both are assigned, triggers "activate" and renews its signal
 * subjects. PlayFinishAnimation starts the light ray particles. Update then triggers "destroy" on
 * the entity once the ray is within 0.5 s of its duration. Events on the "fog_destroy" clip emit
 * the finishing signal at half of frameTime and the finished signal at frameTime.
 */
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light
{
    public class LightMinigameInformer : AbstractMinigameInformer
    {
        /// <summary>
        /// Screen anchors; SymbolPosition picks one at random on each read.
        /// </summary>
        [SerializeField] protected List<Transform> _symbolPositions;
        [SerializeField] protected GameObject _darknessEntity;
        [SerializeField] protected GameObject _fogEntity;
        [SerializeField] protected ParticleSystem _lightRay;

        /// <summary>
        /// Set by PlayFinishAnimation and cleared by Update once "destroy" is triggered.
        /// </summary>
        protected bool _isLightActive = false;

        protected Animator _fogEntityAnimator;
        protected Animator _darknessEntityAnimator;
        /// <summary>
        /// Set by OnEnable to the animator of the entity it shows; _eventListener is chosen the
        /// same way.
        /// </summary>
        protected Animator _currentEntityAnimator;
        protected AnimationEventsListener _fogEventListener;
        protected AnimationEventsListener _darknessEventListener;
        protected AnimationEventsListener _eventListener;

        private Subject<Unit> _animationFinishingSubject = new Subject<Unit>();

        public IObservable<Unit> AnimationFinishingObservable => _animationFinishingSubject;

        /// <summary>
        /// Random.Range with ints excludes the upper bound, so any index from 0 to Count - 1 can be
        /// picked. The point is converted to screen pixels through the main camera.
        /// </summary>
        public Vector3 SymbolPosition =>
            Camera.main.WorldToScreenPoint(_symbolPositions[Random.Range(0, _symbolPositions.Count)].position);

        /// <summary>
        /// Events are registered once per entity. For a 2.0 s "fog_destroy" clip, frameTime is 1.9,
        /// so finishing fires at 0.95 s and finished fires at 1.9 s. Both entities use the same
        /// clip name.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            if (_fogEntity != null)
            {
                _fogEventListener = _fogEntity.GetComponent<AnimationEventsListener>();
                _fogEntityAnimator = _fogEntity.GetComponent<Animator>();
                float frameTime = GetAnimationClipLength(_fogEntityAnimator, "fog_destroy") - 0.1f;
                _fogEventListener.AddAnimationEvent("fog_destroy",
                    frameTime,
                    () =>
                    {
                        // The lambdas read the subject fields when they fire, so they emit on the
                        // subjects that OnEnable created most recently. Completing the subject
                        // makes any repeat call a no-op.
                        _animationFinishedSubject.OnNext(Unit.Default);
                        _animationFinishedSubject.OnCompleted();
                    });
                _fogEventListener.AddAnimationEvent("fog_destroy",
                    frameTime * 0.5f,
                    () =>
                    {
                        _animationFinishingSubject.OnNext(Unit.Default);
                        _animationFinishingSubject.OnCompleted();
                    });
            }

            if (_darknessEntity != null)
            {
                _darknessEventListener = _darknessEntity.GetComponent<AnimationEventsListener>();
                _darknessEntityAnimator = _darknessEntity.GetComponent<Animator>();
                float frameTime = GetAnimationClipLength(_darknessEntityAnimator, "fog_destroy") - 0.1f;
                _darknessEventListener.AddAnimationEvent("fog_destroy",
                    frameTime * 0.5f,
                    () =>
                    {
                        _animationFinishingSubject.OnNext(Unit.Default);
                        _animationFinishingSubject.OnCompleted();
                    });
                _darknessEventListener.AddAnimationEvent("fog_destroy",
                    frameTime,
                    () =>
                    {
                        _animationFinishedSubject.OnNext(Unit.Default);
                        _animationFinishedSubject.OnCompleted();
                    });
            }
        }

        private void OnEnable()
        {
            _lightRay.gameObject.SetActive(false);

            // With both entities assigned, a value above 0.5 picks darkness; otherwise, including
            // exactly 0.5, it picks fog.
            if (_fogEntity != null && _darknessEntity != null)
            {
                _darknessEntity.SetActive(false);
                _fogEntity.SetActive(false);

                float val = Random.value;
                var obj = val > 0.5f ? _darknessEntity : _fogEntity;
                _currentEntityAnimator = val > 0.5f ? _darknessEntityAnimator : _fogEntityAnimator;
                _eventListener = val > 0.5f ? _darknessEventListener : _fogEventListener;
                obj.SetActive(true);
            }
            else if (_fogEntity != null)
            {
                _fogEntity.SetActive(true);
                _currentEntityAnimator = _fogEntityAnimator;
                _eventListener = _fogEventListener;
            }
            else if (_darknessEntity != null)
            {
                _darknessEntity.SetActive(true);
                _currentEntityAnimator = _darknessEntityAnimator;
                _eventListener = _darknessEventListener;
            }

            // If no entity is assigned, it logs and returns before "activate" is set and before
            // the subjects are renewed.
            if (_currentEntityAnimator == null || _eventListener == null)
            {
                Debug.LogError(
                    $"[{nameof(LightMinigameInformer)}::{nameof(OnEnable)}] Failed to get {(_currentEntityAnimator == null ? "---- Animator" : string.Empty)}{(_eventListener == null ? "---- EventListener" : string.Empty)}");
                return;
            }

            _currentEntityAnimator.SetTrigger("activate");

            // Fresh subjects replace the ones completed in the previous run. Anything that
            // subscribed before this point still holds the old subject.
            _animationFinishedSubject = new Subject<Unit>();
            _animationFinishingSubject = new Subject<Unit>();
        }

        public override void PlayFinishAnimation()
        {
            _lightRay.gameObject.SetActive(true);
            _lightRay.Play();

            _isLightActive = true;
        }

        protected virtual void Update()
        {
            // The check runs on ParticleSystem playback time: for a 5 s duration, "destroy" fires
            // once time reaches 4.5.
            if (_isLightActive && _lightRay.time + 0.5 >= _lightRay.duration)
            {
                _currentEntityAnimator.SetTrigger("destroy");
                _isLightActive = false;
            }
        }
    }
}
