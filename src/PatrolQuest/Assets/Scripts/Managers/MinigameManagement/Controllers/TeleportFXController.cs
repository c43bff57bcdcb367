/*
 * Plays a teleport effect animation and exposes its timing as an observable stream. On Awake it
 * adds two callbacks to the effect clip, at its halfway point and just before its end. Each
 * activation therefore produces two events, which callers wait on step by step.
 */
using UniRx;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers
{
    [RequireComponent(typeof(AnimationEventsListener))]
    public class TeleportFXController : ExtendedSceneObject
    {
        private Animator _teleportFXAnimator;

        private Subject<Unit> _animationEventSubject = new Subject<Unit>();

        [global::UnityDI.Dependency] public AudioManager AudioManager { private get; set; }

        public IObservable<Unit> AnimationEventObservable
        {
            get { return _animationEventSubject; }
        }

        public override void Awake()
        {
            _teleportFXAnimator = GetComponent<Animator>();
            AnimationEventsListener eventListener = GetComponent<AnimationEventsListener>();
            // For a 2 second clip the events fire at 1.0 s and 1.99 s. If no clip has this name,
            // the length is 0.
            float clipLength = GetAnimationClipLength(_teleportFXAnimator, "TeleportItem_FX");

            eventListener.AddAnimationEvent("TeleportItem_FX", clipLength - clipLength * 0.5f, () => { _animationEventSubject.OnNext(Unit.Default); });
            eventListener.AddAnimationEvent("TeleportItem_FX", clipLength - 0.01f, () => { _animationEventSubject.OnNext(Unit.Default); });

            base.Awake();
        }

        public void Activate()
        {
            // Starts the effect and plays its sound; the two events above follow as the clip
            // plays.
            _teleportFXAnimator.SetTrigger("activate");
            AudioManager.PlaySound("S0057");
        }

        protected float GetAnimationClipLength(Animator animator, string clipName)
        {
            // Linear search of the controller's clips by name; returns the first match's length,
            // or 0.
            foreach (var clip in animator.runtimeAnimatorController.animationClips)
            {
                if (clip.name == clipName)
                    return clip.length;
            }
            return 0;
        }
    }
}
