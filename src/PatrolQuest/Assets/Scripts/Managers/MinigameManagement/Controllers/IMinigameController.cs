/*
 * Declares a minigame's lifecycle and state: starting returns an observable of the controller,
 * other methods finish the game and clear resources, and properties give its type, mixer state,
 * container renderer and object.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers
{
	public interface IMinigameController
	{
		IObservable<IMinigameController> MinigameState { get; }
		SpriteRenderer MinigameContainerRenderer { get; set; }
		AbstractMinigameObject MinigameObject { get; set; }
		MinigameTypes MinigameType { get; }
		string MinigameMixerState{ get; }

		IObservable<IMinigameController> StartMinigame();
		void ClearResources();
		void FinishMinigame();
		CharacterTypes GetCharacterType();
	}
}
