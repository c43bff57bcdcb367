/*
 * Marker interface for minigame manager states; it declares no members.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.State
{
    public interface IMinigameManagerState
    {
    }
}
