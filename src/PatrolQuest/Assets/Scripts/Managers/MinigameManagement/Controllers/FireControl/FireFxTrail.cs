/*
 * Drives the fire trail's Animator by playing named states directly: Show switches between the
 * halo states and PlayTrailAnimation between the trail states.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl
{
    public class FireFxTrail : MonoBehaviour
    {
        private const string ShowAnimatorState = "Hallo";
        private const string HideAnimatorState = "HaloEnd";

        private const string TrailAnimatorStateEnd = "TrailEnd";
        private const string TrailAnimatorStateStart = "TrailStart";

        private Animator _trailAnimator;

        private void Awake()
        {
            _trailAnimator = transform.GetComponent<Animator>();
        }

        public void Show(bool show)
        {
            if (show)
            {
                PlayAnimationShow();
            }
            else
            {
                PlayAnimationHide();
            }
        }

        /// <summary>
        /// true plays the trail start state; false plays the trail end state.
        /// </summary>
        public void PlayTrailAnimation(bool show)
        {
            if (show)
            {
                _trailAnimator.Play(TrailAnimatorStateStart);
            }
            else
            {
                _trailAnimator.Play(TrailAnimatorStateEnd);
            }
        }

        /// <summary>
        /// Activating the object first lets a hidden trail play its halo.
        /// </summary>
        private void PlayAnimationShow()
        {
            gameObject.SetActive(true);
            _trailAnimator.Play(ShowAnimatorState);
        }

        /// <summary>
        /// Hiding only plays the halo end state; the object stays active.
        /// </summary>
        private void PlayAnimationHide()
        {
            _trailAnimator.Play(HideAnimatorState);
        }
    }
}
