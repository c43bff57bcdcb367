/*
 * Nature-control informer whose finish is an animated object: PlayFinishAnimation shows the win
 * effect and fires "activate". The animation-finished subject fires 0.1 s before the end of the
 * "root_grow" clip, so a 2.0 s clip signals at 1.9 s. Init and Dispose show and hide the animated
 * object.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.NatureControl
{
    using UniRx;
    using UnityEngine;
    using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;

    public class HoleNatureControlInformer : NatureControlMinigameInformer
    {
        [SerializeField]
        private Animator _gameTriggerAnimation;


        public override void Awake()
        {
            // The animated object stays hidden until Init, and the event is registered before
            // base.Awake runs.
            this._gameTriggerAnimation.gameObject.SetActive(false);

            var eventListener = this._gameTriggerAnimation.gameObject.AddComponent<AnimationEventsListener>();

            var clipTime = GetAnimationClipLength(this._gameTriggerAnimation, "root_grow");
            eventListener.AddAnimationEvent("root_grow", clipTime - 0.1f, () =>
            {
                this._animationFinishedSubject.OnNext(Unit.Default);
                this._animationFinishedSubject.OnCompleted();
            });

            base.Awake();
        }

        public override void Init()
        {
            _gameTriggerAnimation.gameObject.SetActive(true);
        }

        public override void PlayFinishAnimation()
        {
            this.WinFXObject.SetActive(true);

            _gameTriggerAnimation.SetTrigger("activate");
            
            AudioManager.PlaySound("S0029");
        }

        public override void Dispose()
        {
            this._gameTriggerAnimation.gameObject.SetActive(false);
        }
    }
}
