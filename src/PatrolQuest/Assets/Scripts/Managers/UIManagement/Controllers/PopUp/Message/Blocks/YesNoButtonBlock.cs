/*
 * Adds a No answer to the Yes row. Both handlers share one subject, so whichever button is clicked
 * first completes it.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Buttons;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks
{
    public class YesNoButtonBlock : YesButtonBlock
    {
        [Handler]
        private void NoButtonClickHandler(NoButton button)
        {
            _popupResultSubject.OnNext(MessagePopUpResult.No);
            _popupResultSubject.OnCompleted();
        }
    }
}
