/*
 * Plays a boss minigame's light-ray finishing animation. PlayFinishAnimation enables and plays the
 * ray, then after _finishDelay seconds emits and completes its own finishing subject before the
 * inherited _animationFinishedSubject. While the ray is active, Update fires the boss "Light"
 * trigger once, 1.2 s before the ray's duration ends. Because both subjects complete, a later call
 * emits nothing further to them.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light
{
    public class LightBossMinigameInformer : AbstractMinigameInformer
    {
        [SerializeField]
        protected List<Transform> _symbolPositions;

        [SerializeField]
        private ParticleSystem _lightRay;

        [SerializeField]
        private Animator _boss;

        [SerializeField]
        private float _finishDelay = 2f;

        private bool _isLightActive = false;

        private Subject<Unit> _animationFinishingSubject = new Subject<Unit>();


        /// <summary>
        /// Each read picks a random symbol transform and returns its screen-space position from the
        /// main camera.
        /// </summary>
        public Vector3 SymbolPosition => Camera.main.WorldToScreenPoint(_symbolPositions[UnityEngine.Random.Range(0, _symbolPositions.Count)].position);


        public IObservable<Unit> AnimationFinishingObservable => _animationFinishingSubject;


        public override void PlayFinishAnimation()
        {
            _lightRay.gameObject.SetActive(true);
            _lightRay.Play();

            _isLightActive = true;

            Observable
                .Timer(TimeSpan.FromSeconds(_finishDelay))
                .Subscribe(_ =>
                {
                    _animationFinishingSubject.OnNext(Unit.Default);
                    _animationFinishingSubject.OnCompleted();

                    _animationFinishedSubject.OnNext(Unit.Default);
                    _animationFinishedSubject.OnCompleted();
                });
        }


        protected virtual void Update()
        {
            // With a ray duration of 3 s, the trigger fires on the first frame where the ray's
            // time reaches 1.8 s; clearing the flag keeps it from firing again.
            if (_isLightActive && _lightRay.time >= _lightRay.duration - 1.2f)
            {
                _boss.SetTrigger("Light");
                _isLightActive = false;
            }
        }

    }
}
