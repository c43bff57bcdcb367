/*
 * State machine behaviour: entering its Animator state tells the GameCharacterSelectionWindow on
 * the same object that the in-animation has finished.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection
{
    public class GameCharacterSelectionWindowIdleBehaviour : StateMachineBehaviour
    {
        #region Overriden methods
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The window must sit on the Animator's own GameObject, or the following call fails.
            var windowController = animator.GetComponent<GameCharacterSelectionWindow>();
            windowController.InAnimationComplete();
        }
        #endregion
    }
}
