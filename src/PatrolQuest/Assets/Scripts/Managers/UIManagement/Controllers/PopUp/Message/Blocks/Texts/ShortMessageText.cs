/*
 * A text controller under an ImageBlock, which writes its message text into it.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Texts
{
    public class ShortMessageText : AbstractText
    {
        [ParentDependency(typeof(ImageBlock))]
        public IControllerManager ImageBlock { set { BindTo(this, value); } }
    }
}
