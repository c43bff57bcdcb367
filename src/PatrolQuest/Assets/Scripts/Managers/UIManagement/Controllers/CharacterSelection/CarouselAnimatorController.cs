/*
 * Drives the carousel animator on the character selection window. RotateLeft and RotateRight set
 * IsWorking and fire an animator trigger. When any state carrying an ObservableStateMachineTrigger
 * is entered, IsWorking clears, CurrentSlotName is set from that state, and the registered handler
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection
{
	public class CarouselAnimatorController : BindableComponent, IController
	{
		private Animator _animator;
		/// <summary>
		/// Maps the short name hash of each front-facing slot state to its slot name; built in
		/// Awake.
		/// </summary>
		private Dictionary<int, string> _stateNames;

		[ManagerDependency(typeof(CharacterSelectionWindow))]
		public IControllerManager CharacterSelectionWindow {
			set { BindTo(this, value); }
		}

		public bool IsWorking { get; private set; }
		public string CurrentSlotName { get; private set; }

		public Animator Animator
		{
			get
			{
				if (!_animator)
				{
					_animator = GetComponent<Animator>();
				}
				return _animator;
			}
		}

		public override void Awake()
		{
			base.Awake();
			_stateNames = new Dictionary<int, string>{
				{Animator.StringToHash("Slot1 Front"),"slot1"},
				{Animator.StringToHash("Slot2 Front"),"slot2"},
				{Animator.StringToHash("Slot3 Front"),"slot3"},
				{Animator.StringToHash("Slot4 Front"),"slot4"}};
		}

		public void RegisterHandler<TController>(Action<TController> handler, TController controller)
			where TController : IController
		{
			Animator.GetBehaviours<ObservableStateMachineTrigger>()
				.Select(trigger => trigger.OnStateEnterAsObservable())
				.Merge()
				.Subscribe(stateInfo =>
				{
					IsWorking = false;
					// Every state reached through these triggers must be one of the four keys in
					// _stateNames, or this lookup throws.
					CurrentSlotName = _stateNames[stateInfo.StateInfo.shortNameHash];
					handler.Invoke(controller);
				})
				.AddTo(this);
		}

		public void RotateLeft()
		{
			Rotate("rotateLeft");
		}

		public void RotateRight()
		{
			Rotate("rotateRight");
		}

		private void Rotate(string triggerName)
		{
			IsWorking = true;
			_animator.SetTrigger(triggerName);
		}
	}
}
