/*
 * Finishes a darkness stage by playing the fog entity's destroy animation and reporting completion
 * 0.1 s before the "fog_destroy" clip ends. It adds no wind reaction before the finish, so
 * SetMinigameObjectWindAnimation stays the base no-op.
 */
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Wind
{
    public class DarknessWindMinigameInformer : WindMinigameInformer
    {
        [SerializeField] Animator _fogEntityAnimator;

        AnimationUtility.AnimationEventsListener _fogEventListener;

        public override void Awake()
        {
            base.Awake();

            _fogEventListener = _fogEntityAnimator.gameObject.AddComponent<AnimationUtility.AnimationEventsListener>();
            float length = GetAnimationClipLength(_fogEntityAnimator, "fog_destroy") - .1f;
            _fogEventListener.AddAnimationEvent("fog_destroy", length, () =>
            {
                _animationFinishedSubject.OnNext(Unit.Default);
                _animationFinishedSubject.OnCompleted();
            });
        }

        public override void PlayFinishAnimation()
        {
            // The "destroy" trigger has to lead into the "fog_destroy" clip whose event sends
            // completion.
            _fogEntityAnimator.SetTrigger("destroy");
        }
    }
}
