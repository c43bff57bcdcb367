/*
 * Marker type routed to OptionsWindow.SupportButtonClickHandler, which opens the support mail
 * link.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options.ButtonControllers
{
    public class SupportButton : AbstractOptionsButton<SupportButton>
    {
    }
}
