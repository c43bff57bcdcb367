/*
 * Marker type routed to OptionsWindow.FeedbackButtonClickHandler, which opens the support mail
 * link.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options.ButtonControllers
{
    public class FeedbackButton : AbstractOptionsButton<FeedbackButton>
    {
    }
}
