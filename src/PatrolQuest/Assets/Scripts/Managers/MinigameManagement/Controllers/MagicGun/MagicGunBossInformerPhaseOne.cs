/*
 * Plays a timed petrify-and-hand-off sequence when the finish animation is requested. First the
 * stone particle is shown. After DelayTime every material is switched to stone and every animator
 * is frozen at time zero. After DelayTimeToComplete the finished signal fires, the phase-two
 * object is enabled and this object hides itself. The two delays are chained timers bound to this
 * GameObject, so with the defaults the signal comes 1.2 + 0.5 = 1.7 s after PlayFinishAnimation.
 */
using System;
using DG.Tweening;
using DRARITEC.Generic.Monads;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Dance;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.MagicGun
{
    public class MagicGunBossInformerPhaseOne : MagicGunInformer
    {
        [SerializeField] private MouseMaterialController[] materialController;

        [SerializeField] private Animator[] animators;

        [SerializeField] private float DelayTime = 1.2f;
        [SerializeField] private float DelayTimeToComplete = 0.5f;
        [SerializeField] private GameObject stoneParticle;

        [SerializeField] private GameObject MagicGunBossInformerPhaseTwo;

        public override void PlayFinishAnimation()
        {
            stoneParticle.gameObject.SetActive(true);
            Observable.Timer(TimeSpan.FromSeconds(DelayTime)).Subscribe(_ => { Activate(); }).AddTo(gameObject);
        }

        private void Activate()
        {
            materialController.ForEach(x => { x.SetStone(); });
            animators.ForEach(x =>
            {
                x.SetTime(0);
                // Rewinding before disabling leaves each animator showing its state's first frame
                // rather than stopping mid-clip.
                x.enabled = false;
            });

            Observable.Timer(TimeSpan.FromSeconds(DelayTimeToComplete)).Subscribe(_ => { Complete(); }).AddTo(gameObject);
        }

        private void Complete()
        {
            // Listeners get exactly one value, then completion. The phase-two object is only
            // enabled after they have been told.
            _animationFinishedSubject.OnNext(Unit.Default);
            _animationFinishedSubject.OnCompleted();

            MagicGunBossInformerPhaseTwo.SetActive(true);

            gameObject.SetActive(false);
        }
    }
}
