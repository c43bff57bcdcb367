/*
 * Animates the dance minigame's characters. Each hit sends every serialized animator a trigger
 * named after the minigame type after a short random delay. The finish sends Finish to all of them
 * and shows each child RandomFxConfusion in turn; the post-win cleanup hides those effects and
 * sends End.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    using System;
    using Generic.Extensions;
    using Managers;
    using Managers.MinigameManagement.Controllers.Dance;
    using UniRx;
    using UnityEngine;

    public class MinigameDanceObjectAnimator : MinigameObjectAnimator
    {
        [SerializeField] private Animator[] animators;
        private RandomFxConfusion[] confusionsEffects;

        public override void Awake()
        {
            base.Awake();
            // Collected once in Awake, so confusion effects added as children later are not
            // included.
            confusionsEffects = transform.GetComponentsInChildren<RandomFxConfusion>();
        }

        public override void SetAnimationTrigger(MinigameTypes minigameType)
        {
            foreach (var currentAnimator in animators)
            {
                var animator = currentAnimator;
                // Each animator gets its own delay between 0 and 0.3 s, so the dancers react
                // slightly out of step; the timer is disposed along with this object.
                Observable.Timer(TimeSpan.FromSeconds(UnityEngine.Random.Range(0f, 0.3f)))
                    .Subscribe(_ => { animator.SetTrigger(minigameType.ToString()); })
                    .AddTo(this.gameObject);
            }
        }

        public override void SetFinish()
        {
            foreach (var animator in animators)
            {
                animator.SetTrigger("Finish");
            }

            ActivateDanceConfusionEffect();
        }

        void ActivateDanceConfusionEffect()
        {
            if (confusionsEffects.Length == 0)
                return;

            var index = 0;
            foreach (var confusionsEffect in confusionsEffects)
            {
                var nextEffect = confusionsEffect;
                // Delays grow in steps of 0.2 s: with three effects they appear at 0, 0.2 and 0.4
                // s.
                Observable.Timer(TimeSpan.FromSeconds(0f + index * 0.2f))
                    .Subscribe(_ => { nextEffect.ShowCurrenConfusion(true); })
                    .AddTo(this.gameObject);
                index++;
            }
        }

        public void DeactivateDaceEffectEffectAfterWin()
        {
            
            foreach (var confusionsEffect in confusionsEffects)
            {
                confusionsEffect.ShowCurrenConfusion(false);
            }

            foreach (var animator in animators)
            {
                animator.SetTrigger("End");
            }
        }
    }
}
