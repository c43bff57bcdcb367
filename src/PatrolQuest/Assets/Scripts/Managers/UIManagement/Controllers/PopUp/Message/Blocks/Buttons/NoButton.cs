/*
 * A click controller that YesNoButtonBlock's handler turns into MessagePopUpResult.No; its
 * ButtonBlock setter passes the parent to BindTo.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Buttons
{
    public class NoButton : ButtonClickController
    {
        [ParentDependency(typeof(ButtonBlock))]
        public IControllerManager ButtonBlock { set { BindTo(this, value); } }
    }
}
