/*
 * Base class for objects that play a minigame's finish animation. Subclasses implement
 * PlayFinishAnimation and can announce its end through _animationFinishedSubject, which callers
 * observe through AnimationFinishedObservable. Init and Dispose are empty hooks.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using System;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UniRx;


namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers
{
	public abstract class AbstractMinigameInformer : ExtendedSceneObject
	{
		[Dependency]
		public AudioManager AudioManager
		{
			protected get;
			set;
		}

		public IObservable<Unit> AnimationFinishedObservable
		{
			get
			{
				return this._animationFinishedSubject;
			}
		}

		public virtual void Init()
		{
		}

		public virtual void Dispose()
		{
		}

		public abstract void PlayFinishAnimation();

		/// <summary>
		/// Searches the animator controller for a clip with exactly this name and returns its
		/// length in seconds, or 0 if there is no such clip.
		/// </summary>
		protected float GetAnimationClipLength(Animator animator, string clipName)
		{
			foreach (AnimationClip animationClip in animator.runtimeAnimatorController.animationClips)
			{
				if (animationClip.name == clipName)
				{
					return animationClip.length;
				}
			}
			return 0f;
		}

		protected UniRx.Subject<Unit> _animationFinishedSubject = new UniRx.Subject<Unit>();
	}
}
