/*
 * Maps the controller's finish hooks onto two animators. PlayFinishAnimation sets Electroshock on
 * the main animator. PlayFinishStart unfreezes the ice cube. PlayFinishEnd sets FinishHim. The
 * controller calls the last two only when the hit that lands leaves HP at zero.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.MagicGun
{
    public class MagicGunKarabasInformer : MagicGunInformer
    {
        private const string KarabasAnimation = "Karabas_finishHim";
        private const string KarabasTrigger = "Electroshock";

        [SerializeField] private Animator _karabasAnimator;
        [SerializeField] private Animator _iceCubeAnimator;

        private AnimationEventsListener _animatorEventsListener;

        public override void PlayFinishStart()
        {
            _iceCubeAnimator.SetTrigger("unfreezing");
        }

        public override void PlayFinishEnd()
        {
            _karabasAnimator.SetTrigger("FinishHim");
        }

        public override void Awake()
        {
            _animatorEventsListener = _karabasAnimator.gameObject.AddComponent<AnimationEventsListener>();
            var clipLength = GetAnimationClipLength(_karabasAnimator, KarabasAnimation);

            // Unlike the other informers, the event time is a fraction of the clip length. A 3 s
            // Karabas_finishHim clip signals at 0.3 s, early in the clip rather than at its end.
            _animatorEventsListener.AddAnimationEvent(KarabasAnimation, 0.1f * clipLength, () =>
            {
                _animationFinishedSubject.OnNext(Unit.Default);
                _animationFinishedSubject.OnCompleted();
            });
            
            base.Awake();
        }

        public override void PlayFinishAnimation()
        {
            _karabasAnimator.SetTrigger(KarabasTrigger);
        }
    }
}
