/*
 * Toggle routed to OptionsWindow's music initializer and handler.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options.ToggleControllers
{
    public class MusicToggle : AbstractOptionsToggle<MusicToggle>
    {
    }
}
