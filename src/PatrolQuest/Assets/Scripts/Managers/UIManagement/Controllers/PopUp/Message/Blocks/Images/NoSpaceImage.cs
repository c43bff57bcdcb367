/*
 * Type key that ShowImage<NoSpaceImage> uses to select this image.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Images
{
    public class NoSpaceImage : MessagePopUpImage {}
}
