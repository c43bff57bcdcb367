/*
 * Drives a boss's panic reaction. PlayFinishAnimation sets the Panic trigger and shows the gun
 * effect. A listener registered in Awake, before the base Awake runs, fires 0.1 s into the boss's
 * panic clip. It emits and completes the finished signal, then hides the effect one second later.
 * The effect therefore stays visible from the trigger until about 1.1 s into that clip.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.MagicGun
{
    public class MagicGunKanzlerInformer : MagicGunInformer
    {
        [SerializeField] private Animator _bossAnimator;
        [SerializeField] private GameObject _magicGunFX;

        private AnimationEventsListener _animatorEventsListener;

        public override void Awake()
        {
            _animatorEventsListener = _bossAnimator.gameObject.AddComponent<AnimationEventsListener>();
            var length = GetAnimationClipLength(_bossAnimator, "panic");

            _animatorEventsListener.AddAnimationEvent("panic", 0.1f, () =>
            {
                _animationFinishedSubject.OnNext(Unit.Default);
                _animationFinishedSubject.OnCompleted();

                Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
                {
                    _magicGunFX.SetActive(false);
                }).AddTo(gameObject);
            });
            
            base.Awake();
        }

        public override void PlayFinishAnimation()
        {
            _bossAnimator.SetTrigger("Panic");
            _magicGunFX.SetActive(true);
        }
    }
}
