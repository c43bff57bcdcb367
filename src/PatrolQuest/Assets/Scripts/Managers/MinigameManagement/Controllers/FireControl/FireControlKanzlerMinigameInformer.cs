using System;
using DRARITEC.Generic.Monads;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl
{
	public class FireControlKanzlerMinigameInformer : FireControlMinigameInformer
	{
		 [ SerializeField]  private Animator _bossAnimator;
		[SerializeField]  private GameObject fireParent;
		[SerializeField] private GameObject _smokeFx;
		private AnimationEventsListener _animatorEventsListener;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		public override void Awake()
		{ 
            // The listener is set up before base.Awake, the reverse of the order in
            // FireControlBossInformer.
            this._animatorEventsListener = this._bossAnimator.gameObject.AddComponent<AnimationEventsListener>();
			var duration = GetAnimationClipLength (_bossAnimator, "panic");
			// Fires at the end of the panic clip, using the computed clip duration.
			this._animatorEventsListener.AddAnimationEvent ("panic",duration, () => {
				this._animationFinishedSubject.OnNext(Unit.Default);
				this._animationFinishedSubject.OnCompleted();
			});
			base.Awake();
		}

		/// <summary>
		/// Plays the finish animation.
		/// </summary>
		public override void PlayFinishAnimation()
		{
			_bossAnimator.SetTrigger("Panic");
			
			// ReSharper disable once PossibleNullReferenceException
			// if there are error check parent gameObejct create fireParent  
			var animator = fireParent.transform.GetComponentInChildren<Animator>();

			// After 0.5 s the smoke appears and the fire's Decrease and End triggers are set.
			Observable.Timer(TimeSpan.FromSeconds(0.5))
				.Subscribe(_ =>
				{
					_smokeFx.SetActive(true);
					animator.SetTrigger("Decrease");
					animator.SetTrigger("End");
				});
		}
	}
}
