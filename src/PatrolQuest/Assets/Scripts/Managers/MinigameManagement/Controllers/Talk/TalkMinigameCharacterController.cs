/*
 * Plays a reaction to an answer by setting an integer parameter to the answer type and then firing
 * a trigger.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Talk
{
    public class TalkMinigameCharacterController : MinigameCharacterController
    {
        
        private const string OnAnswerTriggerName = "OnAnswerTrigger";
        private const string AnswerAnimationTypeName = "AnswerAnimationType";
        
        public enum AnswerAnimationTypes
        {
            /// <summary>
            /// Passed to the animator as ints: 0 for a correct answer, 1 for a wrong one.
            /// </summary>
            OnCorrectAnswer = 0,
            OnWrongAnswer = 1
        }

        public void PlayOnAnswerAnimation(AnswerAnimationTypes animationType)
        {
            // Does nothing when Animator is missing. The integer is set before the trigger fires,
            // so it is already in place when the trigger is handled.
            if (Animator)
            {
                Animator.SetInteger(AnswerAnimationTypeName, (int) animationType);
                Animator.SetTrigger(OnAnswerTriggerName);
            }
        }
    }
}
