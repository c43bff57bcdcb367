/*
 * Declared in the global namespace, this component binds itself through BindTo to the controller
 * manager injected as WinLabelWindow, whose initializer takes WinLabelParticleColor objects.
 * RegisterHandler has an empty body.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using System;

public class WinLabelParticleColor : BindableComponent, IController
{
	[Dependency("WinLabelWindow")]
	public IControllerManager TasksSelectionWindow { set { BindTo(this, value); } }

	public void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController : IController
	{
		
	}
}
