/*
 * Lets the Escape key act as a back button. Each frame, if Escape was pressed and the bound
 * manager's Parent is the topmost window, the button's onClick is invoked, so the same sound and
 * handler run as for a click. _controllerManager is set only in BindTo, which must therefore run
 * first.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers
{
	public abstract class AbstractBackButtonClickController : ButtonClickController
	{
		private IControllerManager _controllerManager;

		public override void BindTo<TController>(TController controller, IControllerManager controllerManager)
		{
			_controllerManager = controllerManager;
			base.BindTo(controller, controllerManager);
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape) && UIManager.IsTopmostWindow(_controllerManager.Parent))
			{
				var button = GetComponent<UnityEngine.UI.Button>();
				if (button != null)
				{
					button.onClick.Invoke();
				}
			}
		}
	}
}
