/*
 * Base for components that run code at set times within the clips played by the Animator on the
 * same object. Awake calls Init once, and there a subclass registers the EventItems set in the
 * inspector. AddAnimationEvent lets other code register more handlers by clip name and by time in
 * seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility
{
	[RequireComponent(typeof(Animator))]
	public abstract class AbstractAnimationEventsListener : MonoBehaviour, IAnimationEventsListener
	{
		#region Getters
		public Animator Animator { get { return this.Get(ref _animator); } }
		public RuntimeAnimatorController AnimatorController { get { return Animator.runtimeAnimatorController; } }
		public List<AnimationEventsListenerItem> EventItems { get { return _eventItems; } }
		#endregion

		#region Fields
		private Animator _animator;
		[SerializeField]
		private List<AnimationEventsListenerItem> _eventItems = new List<AnimationEventsListenerItem>();
		#endregion

		#region Unity callbacks
		private void Awake()
		{
			Init();
		}
		#endregion

		#region IAnimationEventsListener
		public abstract void AddAnimationEvent(string animationName, float time, Action eventHandler);
		#endregion

		#region Helpers
		protected abstract void Init();
		#endregion
	}
}
