/*
 * Toggle routed to OptionsWindow's voice initializer and handler, which store the sound flag.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options.ToggleControllers
{
    public class VoiceToggle : AbstractOptionsToggle<VoiceToggle>
    {
    }
}
