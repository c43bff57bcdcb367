/*
 * Creates a minigame character by ID and delivers it as an observable of the requested controller
 * type.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Factories
{
	public interface IMinigameCharacterFactory
	{
		/// <summary>
		/// TController must be a Unity Component that also implements IMinigameCharacterController.
		/// </summary>
		IObservable<TController> CreateCharacter<TController>( string characterID ) where TController : Component, IMinigameCharacterController;
	}
}
