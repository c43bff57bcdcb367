/*
 * A text controller under a MessageBlock, which writes the full message into it.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Texts
{
    public class FullMessageText : AbstractText
    {
        [ParentDependency(typeof(MessageBlock))]
        public IControllerManager TextBlock { set { BindTo(this, value); } }
    }
}
