/*
 * Owns the current location's controller and forwards movement and pause calls to it. LoadLocation
 * stores the ID at once, then waits for the factory. When the controller arrives, it prepares the
 * minigame factory for that ID and hides the loading screen. LocationLoaded is raised only after
 * the loading screen reports that it is hidden. The pass-through members dereference
 * LocationController, so they need a finished load.
 */
using System;
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Factories;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LoadingManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories;
using UnityDI;
using UnityEngine;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement
{
	/*
	* Manager class for location controllers.
	* */

	public class LocationManager : MonoBehaviour
	{
		/// <summary>
		/// Initialised with an empty handler so it can be raised with no subscribers.
		/// </summary>
		public event Action<string> LocationLoaded = (x) => { };

		[Dependency]
		public UIManager UIManager { private get; set; }

		[Dependency]
		public SceneManager SceneManager { private get; set; }

		[Dependency]
		public ILocationFactory LocationFactory { private get; set; }

		[Dependency]
		public MinigameObjectFactory MinigameObjectFactory { private get; set; }

		[Dependency]
		public LoadingScreenManager LoadingScreenManager { private get; set; }

		public ILocationController LocationController { get; private set; }

		public string CurrentLocationID { get; private set; }

		public bool CanPlaySoundNarrator
		{
			get
			{
				// Casts to the concrete class, so any other ILocationController implementation
				// throws. Reading it also sets that controller's one-shot latch.
				var locationController = (LocationController)LocationController;
				return locationController.CanPlaySoundNarrator;
			}
		}

		public void LoadLocation(string locationID)
		{
			CurrentLocationID = locationID;
			LocationFactory.CreateLocation(locationID).Subscribe(locationController =>
			{
				if (locationController == null)
				{
					return;
				}
				// Set only on success, so a failed load keeps the previous controller.
				LocationController = locationController;
				MinigameObjectFactory.Init(CurrentLocationID);
				MinigameObjectFactory.InitBoss(CurrentLocationID);
				LoadingScreenManager.HideLoadingScreen();
				LoadingScreenManager.LoadingScreenHiddenObservable.Subscribe(_ =>
				{
					// Raised from the loading screen's hidden notification, not directly after
					// creation.
					LocationLoaded(locationID);
				});
			}, exception =>
			{
				Debug.LogError("From LocationManager");
				Debug.LogException(exception);
			}).AddTo(this);
		}

		public void MoveLocation(float movementDuration, float maxSpeedFactor)
		{
			LocationController.Move(movementDuration, maxSpeedFactor);
		}

		public IObservable<Unit> MoveLocationToMinigame(float movementDuration)
		{
			LocationController.MoveToMinigame(movementDuration);
			// First completes after the next zero-speed emission. That is normally the end of the
			// ramp, but a Pause also emits one.
			return LocationController.ScrollingFinishedObservable.First();
		}

		public void PauseMovement()
		{
			LocationController.Pause();
		}

		public void ResumeMovement()
		{
			LocationController.Resume();
		}

		public IEnumerable<SpriteRenderer> GetAllRoadSegments()
		{
			return LocationController.GetAllRoadSegments();
		}

		private void OnDestroy()
		{
			MinigameObjectFactory.ClearResources();
		}
	}
}
