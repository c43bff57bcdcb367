/*
 * Binds this component, through BindTo, to the controller manager injected under the name
 * LevelWinWindow, whose initializer takes LevelWinParticleColor objects. RegisterHandler has an
 * empty body and keeps nothing.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.WinLabel
{
	public class LevelWinParticleColor : BindableComponent, IController
	{
		[Dependency("LevelWinWindow")]
		public IControllerManager TasksSelectionWindow { set { BindTo(this, value); } }

		public void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController : IController
		{

		}
	}
}
