/*
 * Names the two minigame states, Started and Finished.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers
{
	public enum MinigameStates
	{
		Started,
		Finished
	}
}
