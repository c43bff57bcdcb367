/*
 * Drives the lever object's Animator and, on SetFinish, opens a gate and raises OnFinish.
 * InitLeverAnimator must run first: for platform minigames it hides the minigame transform,
 * otherwise it caches the minigame object's Animator as the gate. SetFinish opens the gate and
 * plays its sound only when a gate Animator was found, and plays the finish sound only when
 * OnFinish has subscribers.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Lever
{
    public class MinigameLeverObjectAnimator : MinigameObjectAnimator
    {
        [SerializeField]
        private Animator objectAnimator;

        [SerializeField]
        private bool isPlatformMinigame;

        public event Action OnFinish;

        private AbstractMinigameObject _minigameObject;

        private Animator _gateAnimator;


        public void InitLeverAnimator(AbstractMinigameObject minigameObject)
        {
            _minigameObject = minigameObject;

            if (isPlatformMinigame)
            {
                _minigameObject.MinigameTransform.gameObject.SetActive(false);
            }
            else
            {
                _gateAnimator = _minigameObject.GetComponent<Animator>();
            }
        }


        public void SetAnimationTrigger(string trigger)
        {
            objectAnimator.SetTrigger(trigger);
        }

        public override void SetAnimationTrigger(MinigameTypes minigameType)
        {
            // The trigger name is the enum member's name, so MinigameTypes.Lever fires "Lever".
            objectAnimator.SetTrigger(minigameType.ToString());
        }

        public override void SetFinish()
        {
            if (_gateAnimator != null)
            {
                _gateAnimator.SetTrigger("Open");
                AudioManager.PlaySound("S0053");
            }
            if (OnFinish != null)
            {
                AudioManager.PlaySound("S0017");
                OnFinish();
            }
        }
    }
}
