/*
 * Coordinates the map's task buttons with per-location pointer managers, matched by comparing a
 * track type's text against the current location ID. Init must run first. It routes each button's
 * reminders to the current location's pointers, and makes an activated button fade out the other
 * buttons and that location's pointers. It also turns the first completed fade-out into a single
 * chosen-task notification. The other methods set the location, show or hide buttons, assign tasks
 * and icons, and switch interactivity.
 */
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map
{
	public class MapTaskPointerController
	{
		private List<MapTask> _taskButtons;
		private List<MapPointControllerManager> _pointerControllerManager;
		
		/// <summary>
		/// The most recently activated button, reported when a fade-out completes.
		/// </summary>
		private MapTask _initedTask;
		/// <summary>
		/// Empty until SetNewLocation runs, so location lookups find no manager before then.
		/// </summary>
		private string _currentLocationID = string.Empty;
		private UniRx.Subject<MapTask> _taskChosenSubject = new UniRx.Subject<MapTask>();
		
		public IObservable<MapTask> TaskChosenObservable => _taskChosenSubject;
		
		public void Init(List<MapTask> taskButtons, List<MapPointControllerManager> pointerControllerManager)
		{
			_taskButtons = taskButtons;
			_pointerControllerManager = pointerControllerManager;
			
			_taskButtons.ForEach(button =>
			{
				button.ReminderObservable.Do(_ =>
				{
					// Matched by the TrackType text; an unmatched location leaves manager null and
					// no pointer reminder is shown.
					var manager = _pointerControllerManager.Find(x => x.TrackType.ToString() == _currentLocationID);
					manager?.ActivateReminder(button.TaskTag);
				}).Subscribe();
			});

			_taskButtons.ForEach(button =>
			{
				button.ActivatedObservable.Do(task =>
				{
					// The activated button itself is not faded here; only the other buttons and
					// the location's pointers are.
					_initedTask = button;

					var manager = _pointerControllerManager.Find(x => x.TrackType.ToString() == _currentLocationID);
					manager?.FadeOut();
					_taskButtons.ForEach(x =>
					{
						if (x == button)
							return;
						x.FadeOut();
					});
				}).Subscribe();
			});
			
			// Pointer fade-outs and button fade-outs both end the chosen-task stream; whichever
			// completes first emits the chosen button and completes the stream.
			_pointerControllerManager.ForEach(x =>
			{
				x.FadedoutObservable.DoOnCompleted(() =>
				{
					_taskChosenSubject.OnNext(_initedTask);
					_taskChosenSubject.OnCompleted();
				}).Subscribe();
			});

			_taskButtons.ForEach(x =>
			{
				x.FadedoutObservable.DoOnCompleted(() =>
				{
					_taskChosenSubject.OnNext(_initedTask);
					_taskChosenSubject.OnCompleted();
				}).Subscribe();
			});
		}

		public void SetNewLocation(string itemType, bool activatePointers)
		{
			// The location is stored even when pointers stay off, so later reminders and
			// activations still use it.
			_currentLocationID = itemType;
			if (!activatePointers)
				return;
			
			var manager = _pointerControllerManager.Find(x => x.TrackType.ToString() == _currentLocationID);
			// Only buttons whose task is on this track get pointers.
			var targetButtons = _taskButtons.FindAll(x => x.CurrentTask != null && x.CurrentTask.Track.ToString() == _currentLocationID);
			
			if (manager == null)
			{
				Debug.LogError("[MapTaskPointerController::SetNewLocation] Pointer controller manager was not found for map item " + _currentLocationID);
				return;
			}
			manager.EnablePointers(targetButtons);
		}

		public void CheckMapTaskButtons(MapItem mapItem)
		{
			// Looks for an active button whose task belongs to the map item's location.
			var taskButton = _taskButtons.Find(x => x.CurrentTask != null && x.CurrentTask.Track.ToString() == mapItem.LocationID && x.gameObject.activeSelf);

			if (taskButton == null)
			{
				// When none is found, every button becomes interactive again, which also restarts
				// its reminder timer; faded-out buttons ignore this.
				_taskButtons.ForEach(x => { x.ToggleInteractibility(true); });
			}
		}
	
		public void ToggleButtons(bool isActive, int count)
		{
			// A count of three or more shows or hides every button alike.
			if (count >= 3)
			{
				_taskButtons.ForEach(x =>
				{
					x.gameObject.SetActive(isActive);
				});
				return;
			}

			for (int i = 0; i < _taskButtons.Count; i++)
			{
				// Example: with four buttons, count 2 and isActive true, buttons 0 and 1 are shown
				// and buttons 2 and 3 are hidden.
				_taskButtons[i].gameObject.SetActive(i < count ? isActive : !isActive);
			}
		}

		public void Rotate()
		{
			// Turns off interaction and reminders on every button and hides every pointer.
			_taskButtons.ForEach(x => { x.ToggleInteractibility(false); });
			_pointerControllerManager.ForEach(x => { x.DisablePointers(); });
		}

		public void InitIcons(List<TaskSettingsContainer> tasks)
		{
			for (int i = _taskButtons.Count - 1; i >= 0; i--)
			{
				// Buttons past the end of the task list keep their previous icon and task.
				if (i >= tasks.Count)
					continue;
				_taskButtons[i].Icon.sprite = tasks[i].TaskIcon;
				_taskButtons[i].SetTask(tasks[i]);
			}
		}

		public void PointerReminder(TaskTag taskTag, string locationID)
		{
			var manager = _pointerControllerManager.Find(x => x.TrackType.ToString() == locationID);
			// Looks up the manager by the given location rather than the stored one.
			manager.ActivateReminder(taskTag);
		}

		public void Update()
		{
		}

		public void Dispose()
		{
		}
	}
}
