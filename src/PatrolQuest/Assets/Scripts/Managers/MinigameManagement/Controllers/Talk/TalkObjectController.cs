/*
 * Plays a "Talk" reaction on this object's Animator and on an optional second Animator set in the
 * inspector; the talk minigame calls PlayAnimation on each correct answer, and an absent animator
 * is skipped.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Talk
{
    public class TalkObjectController : MonoBehaviour
    {
        [SerializeField]
        private Animator secondaryAnimator;

        private Animator _animator;

        private void Awake()
        {
            if (_animator == null)
                _animator = GetComponent<Animator>();
        }

        public void PlayAnimation()
        {
            if (_animator != null)
                _animator.SetTrigger("Talk");
            if (secondaryAnimator != null)
                secondaryAnimator.SetTrigger("Talk");
        }
        /// <summary>
        /// Sets the same "Talk" trigger on both animators as PlayAnimation.
        /// </summary>
        public void PlayFiish()
        {
            if (_animator != null)
                _animator.SetTrigger("Talk");
            if (secondaryAnimator != null)
                secondaryAnimator.SetTrigger("Talk");
        }
    }
}
