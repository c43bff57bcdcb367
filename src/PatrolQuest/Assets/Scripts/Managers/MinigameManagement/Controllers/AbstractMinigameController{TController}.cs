/*
 * Loads the character prefab at `_characterPrefabPath` for this minigame and wraps the load in a
 * single-use observable. On success the loaded controller is stored, its animator is set from
 * `_characterRuntimeAnimatorController`, and it is attached to `_characterSlot` before one message
 * and completion are emitted. A falsy result makes the observable fail instead.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers
{
	public abstract class AbstractMinigameController<TController> : AbstractMinigameController where TController : MinigameCharacterController
	{
		/// <summary>
		/// Set only when a load succeeds. Before `CreateCharacter` has completed it holds its
		/// default, so subclasses read it only after the character step.
		/// </summary>
		protected TController CharacterController { get; private set; }

		protected override IObservable<string> CreateCharacter(MinigameTypes minigameType)
		{
			return Observable.Create<string>(observer =>
			{
				Debug.Log($"Create character for {MinigameType}");

				LoadPrefabAsync<TController>(_characterPrefabPath, characterController =>
				{
					if (characterController)
					{
						CharacterController = characterController;
						CharacterController.InitCharacterAnimatior(_characterRuntimeAnimatorController);
						CharacterController.Attacher.AttachTo(_characterSlot); // attach character to character slot
						observer.OnNext("Character created");
						observer.OnCompleted();
					}
					else
					{
						observer.OnError(new Exception("Could not create character"));
					}
				});


				// The returned disposable does nothing, so unsubscribing does not cancel a load
				// already started.
				return Disposable.Empty;
			});
		}
	}
}
