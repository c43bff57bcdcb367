/*
 * A button row that answers Yes when its YesButton is clicked, then completes the subject, so
 * later clicks produce nothing further.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Buttons;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks
{
    public class YesButtonBlock : ButtonBlock
    {
        [Handler]
        protected void YesButtonClickHandler(YesButton button)
        {
            _popupResultSubject.OnNext(MessagePopUpResult.Yes);
            _popupResultSubject.OnCompleted();
        }
    }
}
