/*
 * Back button on the character selection window; it registers with that window as soon as the
 * window is supplied through the setter.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection
{
	public class BackButtonController : ButtonClickController
	{
		[ManagerDependency(typeof(CharacterSelectionWindow))]
		public IControllerManager CharacterSelectionWindow {
			set { BindTo(this, value); }
		}
	}
}
