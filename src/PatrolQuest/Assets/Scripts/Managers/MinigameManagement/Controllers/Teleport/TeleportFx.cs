/*
 * Wraps the teleport effect's Animator and turns its "TeleportItem_FX" clip into two events:
 * OnHideObject at the midpoint and OnEndTeleportAnimation just before the end. Teleport
 * controllers trigger "activate" on TeleportFXAnimator and listen to both events to step their
 * sequences.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Teleport
{
    public class TeleportFx : MonoBehaviour
    {
        public event Action OnEndTeleportAnimation;
        public event Action OnHideObject;
        
        private Animator _teleportFXAnimator;
        private Transform _teleportPosition;

        public Animator TeleportFXAnimator => _teleportFXAnimator;

        private void Awake()
        {
            _teleportFXAnimator = GetComponent<Animator>();

			var animationEventListener = _teleportFXAnimator.gameObject.AddComponent<AnimationEventsListener>();
            
			var clipLength= GetAnimationClipLength(_teleportFXAnimator, "TeleportItem_FX");
	        if (!clipLength.Equals(-1f))
	        {
                // Example: a 2 s clip raises the hide event at 1.0 s and the end event at 1.99 s;
                // if the clip is not found, the length is -1 and no events are added.
                animationEventListener.AddAnimationEvent("TeleportItem_FX",clipLength - clipLength * 0.5f, () => OnHideObject());
                animationEventListener.AddAnimationEvent("TeleportItem_FX", clipLength - 0.01f, () => OnEndTeleportAnimation());
	        }
        }

        private void HideObjectTeleportation()
        {          
            OnHideObject();
        }
        
        private void EndTeleportAnimation()
        {        
            OnEndTeleportAnimation();
        }

        protected float GetAnimationClipLength(Animator animator, string clipName)
        {
            // Scans the runtime controller's clips in order and returns the length of the first
            // name match, or -1 as a not-found marker.
            foreach (var clips in animator.runtimeAnimatorController.animationClips)
            {
                if (clips.name == clipName)
                    return clips.length;
            }
            return -1f;
        }
    }
}
