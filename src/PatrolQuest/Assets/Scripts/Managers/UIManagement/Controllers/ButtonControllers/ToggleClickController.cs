/*
 * Base for controllers driven by a Toggle, which is fetched on first use and cached.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers
{
	public abstract class ToggleClickController : BindableComponent, IController
	{
		private Toggle _toggle;
		public Toggle Toggle
		{
			get
			{
				if (!_toggle)
				{
					_toggle = GetComponent<Toggle>();
				}
				return _toggle;
			}
		}

		public bool ToggleValue { get; private set; }

		public void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController : IController
		{
			// UniRx emits the toggle's current value on subscribe; Skip(1) drops that value, so
			// the handler runs only on real changes, with ToggleValue already updated.
			Toggle.OnValueChangedAsObservable()
				.Skip(1)
				.Subscribe(value =>
				{
					ToggleValue = value;
				    handler.Invoke(controller);
				}).AddTo(this);
		}
	}
}
