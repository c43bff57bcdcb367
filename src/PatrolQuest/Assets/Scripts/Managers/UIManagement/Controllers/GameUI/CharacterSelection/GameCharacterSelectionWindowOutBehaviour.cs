/*
 * State machine behaviour: leaving its Animator state tells the GameCharacterSelectionWindow on
 * the same object that the out-animation has finished.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection
{
    public class GameCharacterSelectionWindowOutBehaviour : StateMachineBehaviour
    {
        #region Overriden methods
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The window must sit on the Animator's own GameObject, or the following call fails.
            var windowController = animator.GetComponent<GameCharacterSelectionWindow>();
            windowController.OutAnimationComplete();
        }
        #endregion
    }
}
