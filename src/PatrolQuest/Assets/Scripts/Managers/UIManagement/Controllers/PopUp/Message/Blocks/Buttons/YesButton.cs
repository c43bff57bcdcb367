/*
 * A click controller that YesButtonBlock's handler turns into MessagePopUpResult.Yes; its
 * ButtonBlock setter passes the parent to BindTo.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Buttons
{
    public class YesButton : ButtonClickController
    {
        [ParentDependency(typeof(ButtonBlock))]
        public IControllerManager ButtonBlock { set { BindTo(this, value); } }
    }
}
