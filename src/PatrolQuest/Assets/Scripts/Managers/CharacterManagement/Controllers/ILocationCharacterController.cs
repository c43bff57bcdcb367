/*
 * Declares control of an attachable character on a location: moving toward a minigame, moving,
 * stopping, and exposing its GameObject.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Puzzle;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers
{
	public interface ILocationCharacterController : IAttachable
	{
		/// <summary>
		/// Both move methods take the same timeout and speed factor pair.
		/// </summary>
		void MoveToMinigame( float dropValueTimeout, float maxSpeedFactor );
		void Move( float dropValueTimeout, float maxSpeedFactor );
		void Stop();

		GameObject GetGameObject();
	}
}
