/*
 * Plays the boss version of the fire control finish. Awake adds an event near the end of the boss
 * clip that completes the inherited animation-finished subject, hides the mice and swaps the phase
 * objects. PlayFinishAnimation triggers the boss and the panicking mice, and half a second later
 * winds down the fire's animator.
 */
using System;
using DRARITEC.Generic.Monads;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl
{
	public class FireControlBossInformer : FireControlMinigameInformer
	{
		[SerializeField] private Animator[] mouseAnimators;
		[SerializeField] private GameObject fireParent;
		[SerializeField] private Animator _bossAnimator;
		[SerializeField] private string clipName = "FireControl_Mouse";
		[SerializeField] private string _animatorTrigger = "FireControl";
		[SerializeField] private string _panicTrigger = "FireControl";
		[SerializeField] private GameObject _currentPhase;
		[SerializeField] private GameObject _nextPhase;

		private AnimationEventsListener _animatorEventsListener;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		public override void Awake()
		{
			base.Awake();
			// If no Animator is assigned in the inspector, the one on this object is used; both
			// the listener and the clip length below depend on it.
			if (_bossAnimator == null)
			{
				_bossAnimator = transform.GetComponent<Animator>();
			}

			this._animatorEventsListener = this._bossAnimator.gameObject.AddComponent<AnimationEventsListener>();
			var duration = GetAnimationClipLength (_bossAnimator, this.clipName);
			// Set 0.1 s before the clip's length, for example at 1.9 s for a 2 s clip, so it fires
			// just before the clip ends.
			this._animatorEventsListener.AddAnimationEvent (this.clipName,duration - 0.1f, () => {
				this._animationFinishedSubject.OnNext(Unit.Default);
				this._animationFinishedSubject.OnCompleted();

				mouseAnimators.ForEach(mouse => mouse.gameObject.SetActive(false));

				// The phase swap happens only when a next phase is assigned, and _currentPhase is
				// expected to be set as well.
				if (_nextPhase != null)
				{
					_nextPhase.gameObject.SetActive(true);
					_currentPhase.SetActive(false);
				}
				
			});
		}

		/// <summary>
		/// Plays the finish animation.
		/// </summary>
		public override void PlayFinishAnimation()
		{
			_bossAnimator.SetTrigger(_animatorTrigger);
			mouseAnimators.ForEach(mouse => mouse.SetTrigger(_panicTrigger) );

			// ReSharper disable once PossibleNullReferenceException
			// if there are error check parent gameObejct create fireParent  
			var animator = fireParent.transform.GetComponentInChildren<Animator>();
			
			// The fire's Decrease and End triggers are set together after half a second.
			Observable.Timer(TimeSpan.FromSeconds(0.5))
				.Subscribe(_ =>
				{
					animator.SetTrigger("Decrease");
					animator.SetTrigger("End");
				});
		}
	}
}
