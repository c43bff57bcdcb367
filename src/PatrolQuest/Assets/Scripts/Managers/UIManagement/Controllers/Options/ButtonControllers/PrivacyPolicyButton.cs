/*
 * Marker type routed to OptionsWindow.PrivacyPolicyButtonClickHandler, which opens the privacy
 * page.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options.ButtonControllers
{
    public class PrivacyPolicyButton : AbstractOptionsButton<PrivacyPolicyButton>
    {
    }
}
