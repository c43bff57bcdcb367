/*
 * Wraps the minigame object's Animator so the controller can fire named triggers on it. Every
 * trigger method does nothing until InitAnimator supplies a non-null animator. SetAnimationTrigger
 * fires the trigger named after the minigame type, then Open, and plays a sound. SetShake and
 * SetExit fire single triggers, and SetFinish is empty.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.MagicGun
{
    internal class MinigameMagicGunObjectAnimator : MinigameObjectAnimator
    {
        private Animator _objectAnimator;

        public void InitAnimator(Animator objectAnimator)
        {
            _objectAnimator = objectAnimator;
        }

        public override void SetAnimationTrigger(MinigameTypes minigameType)
        {
            if (_objectAnimator != null)
            {
                _objectAnimator.SetTrigger(minigameType.ToString());
                _objectAnimator.SetTrigger("Open");
                AudioManager.PlaySound("S0053");
            }
        }

        public void SetShake()
        {
            if (_objectAnimator != null)
            {
                _objectAnimator.SetTrigger("Shake");
            }
        }

        public override void SetFinish()
        {
        }

        public void SetExit()
        {
            if (_objectAnimator != null)
            {
                _objectAnimator.SetTrigger("Exit");
            }
        }
    }
}
