/*
 * Declares control of a location: moving, moving to a minigame, pausing and resuming, signalling
 * when scrolling finishes, and listing road segment renderers.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Controllers
{
	public interface ILocationController
	{
		void MoveToMinigame( float duration );
		void Move( float dropValueTimeout, float maxSpeedFactor );
		void Pause();
		void Resume();
		IObservable<Unit> ScrollingFinishedObservable { get; }
		IEnumerable<SpriteRenderer> GetAllRoadSegments();
	}
}
