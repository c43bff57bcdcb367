/*
 * Chains two clip-end listeners into the finish sequence. PlayFinishAnimation sets the MagicGun
 * trigger on every run animator. When the first run animator's idle tick clip is 0.1 s from its
 * end, the boss gets the MagicGunPhase3 trigger and every run animator gets RunPanic. When the
 * boss's MouseRunPanic clip is 0.1 s from its end, the finished signal is emitted once and
 * completed. Start reads runObjectAnimators[0], so the array must not be empty.
 */
using System;
using DRARITEC.Generic.Monads;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.MagicGun
{
    public class MagicGunBossPanicInformer : MagicGunInformer
    {
        [SerializeField] private string IdleTickAnimation = "idle_tick_01";
        [SerializeField] private string MouseRunPanic = "MouseRunPanic";

        [SerializeField] private Animator[] runObjectAnimators;
        [SerializeField] private Animator _bossAnimator;

        private AnimationEventsListener _animatorEventsListener;
        private AnimationEventsListener _animatorBossEventsListener;

        private void Start()
        {
            _animatorEventsListener = runObjectAnimators[0].gameObject.AddComponent<AnimationEventsListener>();
            var length_01 = GetAnimationClipLength(runObjectAnimators[0], IdleTickAnimation);

            // The event time is an offset from the clip's end, not a fraction. For example, a 1.5
            // s clip fires at 1.4 s.
            _animatorEventsListener.AddAnimationEvent(IdleTickAnimation, length_01 - 0.1f, () =>
            {
                _bossAnimator.SetTrigger("MagicGunPhase3");
                runObjectAnimators.ForEach(x => { x.SetTrigger("RunPanic"); });
            });

            _animatorBossEventsListener = _bossAnimator.gameObject.AddComponent<AnimationEventsListener>();
            var length_02 = GetAnimationClipLength(_bossAnimator, MouseRunPanic);

            _animatorBossEventsListener.AddAnimationEvent(MouseRunPanic, length_02 - 0.1f, () =>
            {
                _animationFinishedSubject.OnNext(Unit.Default);
                _animationFinishedSubject.OnCompleted();
            });
        }

        public override void PlayFinishAnimation()
        {
            runObjectAnimators.ForEach(x => { x.SetTrigger("MagicGun"); });
        }
    }
}
