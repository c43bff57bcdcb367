/*
 * Base for controllers driven by a UI Button: each click plays a sound and then calls the handler
 * the manager supplied, and the subscription ends when this component is destroyed.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers
{
	[RequireComponent(typeof(Button))]
	public abstract class ButtonClickController : BindableComponent, IController
	{
		public void RegisterHandler<TController>(Action<TController> handler, TController controller)
			where TController : IController
		{
			GetComponent<Button>()
				.OnClickAsObservable()
				.Subscribe(_ =>
				{
					PlayButtonSound();
					handler.Invoke(controller);
				})
				.AddTo(this);
		}

		public virtual void PlayButtonSound()
		{
			AudioManager.PlaySound("S0001");
		}
	}
}
