/*
 * Drives the "speedFactor" parameter of the character's Animators with DOTween and plays periodic
 * blinks on Animators that have a gesture layer. Move sets a real-time deadline and tweens the
 * speed up to a maximum; Update, once the deadline passes, kills any acceleration and tweens the
 * speed down to zero, so characters keep moving only while move calls keep coming. MoveToMinigame
 * instead starts at 1 and slows toward zero over 2 s. UpdateSpeedFactor is the shared tween setter
 * that writes the value to the Animators. Blinking starts in OnEnable on a timer whose interval is
 * drawn once in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DRARITEC.Generic.Monads;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers
{
    public class LocationCharacterController : AbstractCharacterController
    {
        private const float TweenDuration = 0.3f;
        private const string GestureLayerName = "Gesture Layer";
        private const string SpeedFactorName = "speedFactor";

        /// <summary>
        /// Bounds in seconds for the blink interval, drawn once per instance.
        /// </summary>
        private const float blinkMinTimeout = 1f;
        private const float blinkMaxTimeout = 2f;

        private float _targetTime;
        private float _speedFactor;
        private Tweener _accelerationTweener;
        private Tweener _decelerationTweener;
        private List<Animator> _animators;
        private List<Animator> _animatorsWithGestureLayer;
        private TimeSpan _randomBlinkInterval;

        /// <summary>
        /// Cached on first access, so Animators added to children later are not seen. It keeps only
        /// Animators with a controller whose speedFactor reads above -1.
        /// </summary>
        private List<Animator> Animators
        {
            get
            {
                if (_animators == null)
                    _animators = GetComponentsInChildren<Animator>()
                                    .Where(animator => animator.runtimeAnimatorController != null)
                                    .Where(animator => animator.GetFloat(SpeedFactorName) > -1.0f)
                                    .ToList();

                return _animators;
            }
        }

        public override void Awake()
        {
            // Random interval between 1 and 2 s, shared by all blinks of this instance.
            var randomSeconds = UnityEngine.Random.Range(blinkMinTimeout, blinkMaxTimeout);
            _randomBlinkInterval = TimeSpan.FromSeconds(randomSeconds);

            // GetLayerIndex returns -1 for a missing layer and 0 for the base layer, so only
            // Animators with a non-base "Gesture Layer" are kept.
            _animatorsWithGestureLayer = Animators.Where(animator => animator.GetLayerIndex(GestureLayerName) > 0).ToList();

            base.Awake();
        }

        private void OnEnable()
        { 
            // The gesture layer weight is forced to full each time the object is enabled.
            _animatorsWithGestureLayer.ForEach(animator =>
            {
                var layerIndex = animator.GetLayerIndex(GestureLayerName);
                animator.SetLayerWeight(layerIndex, 1f);
            });

            // The first blink comes one interval after enabling and then repeats; TakeUntilDisable
            // ends the timer on disable, and the next OnEnable starts a new one.
            Observable.Timer(_randomBlinkInterval, _randomBlinkInterval)
                      .TakeUntilDisable(this)
                      .Subscribe(_ =>
                      {
                          // One random value per tick is shared by all gesture Animators, so they
                          // blink together with the same variant.
                          float randomValue = UnityEngine.Random.Range(0f, 1f);
                          _animatorsWithGestureLayer.ForEach(animator =>
                          {
                              animator.SetTrigger("blink");
                              animator.SetFloat("randomBlink", randomValue);
                          });
                      })
                      .AddTo(this);
        }

        public override void Move(float movementDuration, float maxSpeedFactor)
        {
            // The deadline is refreshed even when the speed is already at maximum, which is what
            // keeps the character moving.
            _targetTime = Time.realtimeSinceStartup + movementDuration;

            if (_speedFactor == maxSpeedFactor)
            {
                return;
            }

            // Kill(false) stops deceleration where it is without jumping to its end value, so
            // acceleration continues from the current speed.
            if (_decelerationTweener != null && _decelerationTweener.IsPlaying())
            {
                _decelerationTweener.Kill(false);
            }

            // A playing acceleration is left alone, so it keeps its original target even if
            // maxSpeedFactor changed.
            if (_accelerationTweener == null || !_accelerationTweener.IsPlaying())
            {
                _accelerationTweener = DOTween.To(() => _speedFactor, UpdateSpeedFactor, maxSpeedFactor,
                    TweenDuration);
            }
        }

        public override void MoveToMinigame(float movementDuration, float maxSpeedFactor)
        {
            _targetTime = Time.realtimeSinceStartup + movementDuration;
            if (_decelerationTweener != null && _decelerationTweener.IsPlaying())
            {
                _decelerationTweener.Kill(false);
            }
            // Written directly, so the Animators only see 1 once the new tween first calls
            // UpdateSpeedFactor.
            _speedFactor = 1;
            if (_accelerationTweener == null || !_accelerationTweener.IsPlaying())
            {
                // Despite the field name this tween goes from 1 down to 0 over 2 s; if the
                // deadline passes first, Update kills it and finishes with the short 0.3 s
                // deceleration.
                _accelerationTweener = DOTween.To(() => _speedFactor, UpdateSpeedFactor, 0, 2.0f);
            }
        }

        public override void Stop()
        {
        }

        private void Update()
        {
            // Checked every frame against real time, so a deceleration is started whenever none is
            // playing after the deadline.
            if (Time.realtimeSinceStartup >= _targetTime)
            {
                if (_accelerationTweener != null && _accelerationTweener.IsPlaying())
                {
                    _accelerationTweener.Kill(false);
                }

                if (_decelerationTweener == null || !_decelerationTweener.IsPlaying())
                {
                    _decelerationTweener = DOTween.To(() => _speedFactor, UpdateSpeedFactor, 0,
                        TweenDuration);
                }
            }
        }

        /// <summary>
        /// Stores the value for the tween getters and writes it only to initialized Animators whose
        /// current value differs.
        /// </summary>
        private void UpdateSpeedFactor(float speedFactor)
        {
            _speedFactor = speedFactor;

            Animators.Where(animator => animator.isInitialized)
                     .ForEach(animator =>
                     {
                         if (animator.GetFloat(SpeedFactorName) != _speedFactor)
                         {
                             animator.SetFloat(SpeedFactorName, _speedFactor);
                         }
                     });
        }
    }
}
