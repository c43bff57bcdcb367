/*
 * Declares a minigame object factory that takes a location ID in Init, creates objects at a
 * placeholder transform, disables them and clears resources.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
	public interface IMinigameObjectFactory
	{
		void ClearResources();

		MinigameObject CreateMinigameObject( Transform placeholderTransform );

		void DisableMinigameObject( GameObject minigameObject );

		void Init( string locationID );
	}
}
