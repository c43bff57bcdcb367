/*
 * Reports which minigame type a factory builds and creates that minigame from a location, object
 * and container as an observable controller.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
	public interface IMinigameFactory
	{
		MinigameTypes GetMinigameType();
		IObservable<IMinigameController> CreateMinigame( 
			string locationID, AbstractMinigameObject minigameObject, MinigameContainer minigameContainer );
	}
}
