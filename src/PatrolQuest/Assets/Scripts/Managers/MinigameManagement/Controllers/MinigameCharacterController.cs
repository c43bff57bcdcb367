/*
 * Wraps a minigame character's Animator so controllers can install an animator controller, read
 * clip lengths and fire named triggers, and exposes the character's Root_M child as its position.
 * InitCharacterAnimatior has to succeed before GetAnimationClipLength or ResetAllAnimationEvent is
 * used, because both read the cached animator without a null check. Attacher and Skin are injected
 * by name through the Dependency attributes.
 */
using UnityDI;
using UnityDI.SceneObjectBinding;

using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers
{
    using UnityEngine;

    using DRARITEC.Unity.Extensions;

    /// <summary>
    /// Minigame character controller.
    /// </summary>
    public class MinigameCharacterController : ExtendedSceneObject, IAttachable, ISkinnable, IMinigameCharacterController
    {
        private Animator _сharacterAnimator;

        /// <summary>
        /// Character position.
        /// </summary>
        public Transform CharacterPosition
        {
            get
            {
                // Looks the child up again on every read; when it is absent the getter logs an
                // error and returns null.
                var root = this.gameObject.FindChild("Root_M");
                if (root == null)
                {
                    Debug.LogError("[MinigameCharacterController::CharacterPosition Property] Failed to find Root_M in " + this.name);
                    return null;
                }

                return root.transform;
            }
        }

        [Dependency("SimpleAttacher")]
        public IAttacher Attacher { get; set; }

        [Dependency("Skin")]
        public ISkin Skin { get; set; }

        /// <summary>
        /// Сharacter Animator.
        /// </summary>
        protected Animator Animator
        {
            get
            {
                return this._сharacterAnimator;
            }
        }

        public void InitCharacterAnimatior(RuntimeAnimatorController animatorController)
        {
            // A null controller leaves the cached animator as it was.
            if (animatorController == null)
            {
                return;
            }

            this._сharacterAnimator = this.transform.GetComponent<Animator>();
            if (this._сharacterAnimator == null)
            {
                Debug.LogError("Could not find character animator");
                return;
            }

            this._сharacterAnimator.runtimeAnimatorController = animatorController;
        }

        public float GetAnimationClipLength(string clipName)
        {
            // Returns the first clip whose name matches exactly, or 0 when none matches.
            var clips = this._сharacterAnimator.runtimeAnimatorController.animationClips;

            foreach (var clip in clips)
            {
                if (clip.name == clipName)
                {
                    return clip.length;
                }
            }

            return 0.0f;
        }

        public void ChatacterPlayAnimationEvent(int animationEvent = 0)
        {
            string eventAnimation = "Animation Event";

            // 0 fires the plain "Animation Event" trigger; any other value is appended, so 2 fires
            // "Animation Event2".
            if (animationEvent != 0)
            {
                eventAnimation += animationEvent;
            }

            ChatacterPlayAnimation(eventAnimation);
        }

        public void ResetAllAnimationEvent()
        {
            // Resets only the plain event trigger and Finish, not the numbered variants.
            this._сharacterAnimator.ResetTrigger("Animation Event");
            this._сharacterAnimator.ResetTrigger("Finish");
        }

        public void ChatacterPlayAnimationFinish()
        {
            ChatacterPlayAnimation("Finish");
        }

        public void CharacterSetTrigger(string animationTrigger)
        {
            ChatacterPlayAnimation(animationTrigger);
        }

        private void ChatacterPlayAnimation(string eventAnimation)
        {
            // Logs an error and fires nothing if InitCharacterAnimatior has not found an animator.
            if (this._сharacterAnimator == null)
            {
                Debug.LogError("Could not find character animator");
                return;
            }

            _сharacterAnimator.SetTrigger(eventAnimation);
        }
    }
}
