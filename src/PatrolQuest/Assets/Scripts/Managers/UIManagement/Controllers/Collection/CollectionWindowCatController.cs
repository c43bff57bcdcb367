/*
 * Drives the collection window's cat animation. A fill-state number is written to an Animator
 * integer parameter, and then a state-change trigger is fired.
 */
using System;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection
{
	public class CollectionWindowCatController : BindableComponent, IController
	{
		private const string CollectionFillStateName = "CollectionFillState";
		private const string ChangeStateTriggerName = "ChangeState";
		
		private Animator _animator;
		private Animator Animator
		{
			get { return this.Get( ref this._animator ); }
		}

		[ManagerDependency( typeof(CollectionWindow) )]
		public IControllerManager CollectionWindow { set { this.BindTo( this, value ); } }

		public void RegisterHandler<TController>( Action<TController> handler, TController controller ) where TController : IController
		{
		}
		
		public void UpdateIdleAniamtionState( int catIdleState )
		{
			// Polls each frame until the Animator reports isInitialized, then applies the state
			// once; First ends the subscription after that.
			Animator
				.ObserveEveryValueChanged( anim => anim.isInitialized )
				.Where( isInitialized => isInitialized == true )
				.First()
				.Subscribe(
					_ =>
					{
						Animator.SetInteger( CollectionFillStateName, catIdleState );
						Animator.SetTrigger( ChangeStateTriggerName );
					} );
		}
	}
	
}
