/*
 * Registers handlers as real Unity animation events on the controller's clips. Each handler gets a
 * new GUID string, kept in _events. The event carries that string and names OnAnimationEvent,
 * which looks the handler up by it. Clips are shared assets, so each edited clip goes into
 * _modifiedClips, and OnDestroy removes this instance's events from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility
{
	public class AnimationEventsListener : AbstractAnimationEventsListener
	{
		#region Fields
		private const string AnimationEventHandlerName = "OnAnimationEvent";
		private Dictionary<string, Action> _events = new Dictionary<string, Action>();
		private HashSet<AnimationClip> _modifiedClips = new HashSet<AnimationClip>();
		#endregion

		#region Overrides
		protected override void Init()
		{
			if (!AnimatorController)
				return;
			if (EventItems == null || EventItems.Count <= 0)
				return;

			// Each layer's state is recorded before the clips are edited and replayed afterwards,
			// so every layer resumes the same state at the same normalized time.
			var backup = BackupAnimatorState(Animator);
			var animations = AnimatorController.animationClips;
			foreach (var item in EventItems)
			{
				// Items whose clip this controller does not use are skipped without any error.
				if (!animations.Contains(item.Clip))
					continue;
				_modifiedClips.Add(item.Clip);
				item.Clip.AddEvent(new AnimationEvent
				{
					stringParameter = GetHandlerDescriptor(item.Event.Invoke),
					functionName = AnimationEventHandlerName,
					time = item.Time
				});
			}
			RestoreAnimatorState(Animator, backup);
		}

		public override void AddAnimationEvent(string animationName, float time, Action eventHandler)
		{
			// First throws if no clip in the controller has this name.
			var animationClip = AnimatorController.animationClips.First(clip => clip.name == animationName);
			_modifiedClips.Add(animationClip);
			animationClip.AddEvent(new AnimationEvent
			{
				stringParameter = GetHandlerDescriptor(eventHandler),
				functionName = AnimationEventHandlerName,
				time = time
			});
		}
		#endregion

		#region Events
		private string GetHandlerDescriptor(Action eventHandler)
		{
			// A new GUID on each call means the same handler added twice gets two keys and runs
			// twice.
			var handlerDescriptor = Guid.NewGuid().ToString();
			_events[handlerDescriptor] = eventHandler;
			return handlerDescriptor;
		}

		private void OnAnimationEvent(string handlerDescriptor)
		{
			Action eventHandler;
			// Descriptors this instance never issued are ignored, such as ones another listener
			// added to a shared clip.
			if (!_events.TryGetValue(handlerDescriptor, out eventHandler) || eventHandler == null)
				return;
			eventHandler();
		}

		/// <summary>
		/// Removes the events this listener added from the shared clips.
		/// </summary>
		private void OnDestroy()
		{
			foreach (var clip in _modifiedClips)
			{
				if (!clip)
					continue;
				// Keeps events that use another function name or carry a descriptor this instance
				// does not own.
				clip.events = clip.events
					.Where(e => e.functionName != AnimationEventHandlerName || e.stringParameter == null || !_events.ContainsKey(e.stringParameter))
					.ToArray();
			}
			_modifiedClips.Clear();
		}
		#endregion

		#region Animator save/restore
		private AnimatorStateInfo[] BackupAnimatorState(Animator animator)
		{
			animator.Update(0);

			var backup = new AnimatorStateInfo[animator.layerCount];
			for (var layer = 0; layer < animator.layerCount; ++layer)
			{
				backup[layer] = animator.GetCurrentAnimatorStateInfo(layer);
			}

			return backup;
		}

		private void RestoreAnimatorState(Animator animator, AnimatorStateInfo[] backup)
		{
			animator.Update(0);

			for (var i = 0; i < backup.Length; ++i)
			{
				animator.Play(backup[i].fullPathHash, i, backup[i].normalizedTime);
			}
		}
		#endregion
	}
}
