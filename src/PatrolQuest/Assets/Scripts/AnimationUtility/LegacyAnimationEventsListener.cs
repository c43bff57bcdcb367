/*
 * Fires handlers by polling the Animator each frame, without editing any clip. Handlers are stored
 * per clip name with their time in seconds. Update reads each layer's current clip and normalized
 * time, re-arms the handlers when a new loop starts, and runs each unhandled handler whose time
 * has passed. _loops holds the last loop index seen on each layer and is sized in OnEnable; -1
 * means no state has been entered yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility
{
	public class LegacyAnimationEventsListener : AbstractAnimationEventsListener
	{
		#region Fields
		private Dictionary<string, List<EventItem>> _events = new Dictionary<string, List<EventItem>>();
		private List<int> _loops = new List<int>();
		#endregion

		#region Overrides
		public override void AddAnimationEvent(string animationName, float time, Action eventHandler)
		{
			if (!_events.ContainsKey(animationName))
				_events[animationName] = new List<EventItem>();
			_events[animationName].Add(new EventItem(eventHandler, time));
		}

		protected override void Init()
		{
			if (!AnimatorController)
				return;
			if (EventItems == null || EventItems.Count <= 0)
				return;

			foreach (var eventItem in EventItems)
			{
				AddAnimationEvent(eventItem.Clip.name, eventItem.Time, eventItem.Event.Invoke);
			}
		}
		#endregion

		#region Unity callbacks
		private void OnEnable()
		{
			_loops.Clear();
			for (int i = 0, count = Animator.layerCount; i < count; i++)
			{
				_loops.Add(-1);
			}
		}

		private void Update()
		{
			for (int layer = 0, count = Animator.layerCount; layer < count; layer++)
			{
				if (Animator.IsInTransition(layer))
				{
					// A transition resets the layer, so the next state counts as a new entry.
					_loops[layer] = -1;
					continue;
				}

				var clipsInfo = Animator.GetCurrentAnimatorClipInfo(layer);
				foreach (var clipInfo in clipsInfo)
				{
					var clip = clipInfo.clip;

					if (clip == null)
						continue;

					// Only a clip weighted near 1 counts, so clips that are only partly blended in
					// do not fire.
					if (clipInfo.weight > 0.99f && _events.ContainsKey(clip.name))
					{
						var state = Animator.GetCurrentAnimatorStateInfo(layer);
						var loop = Mathf.FloorToInt(state.normalizedTime);
						// On a new loop of a looping state all handlers are re-armed. Non-looping
						// states fire once per entry.
						if (_loops[layer] != loop && (state.loop || _loops[layer] == -1))
						{
							_loops[layer] = loop;
							foreach (var @event in _events[clip.name])
								@event.Handled = false;
						}

						// Example: normalizedTime 2.4 with a 1.5 s clip gives loop 2 and time 0.6
						// s. Handlers at 0.5 s fire, and one at 1.0 s waits.
						var time = (state.normalizedTime - loop)*clip.length;
						var events = _events[clip.name].Where(eventItem => !eventItem.Handled).Where(eventItem => eventItem.Time <= time);
						foreach (var @event in events)
						{
							// Marked before the call, so a handler that throws is not run again in
							// this loop.
							@event.Handled = true;
							if (@event.Handler != null)
								@event.Handler();
						}
					}
				}
			}
		}
		#endregion

		#region Helper classes
		private class EventItem
		{
			public EventItem(Action handler, float time)
			{
				Handler = handler;
				Time = time;
			}

			public Action Handler { get; private set; }
			public float Time { get; private set; }
			public bool Handled;
		}
		#endregion
	}
}
