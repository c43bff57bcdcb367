/*
 * Swipe panel for the character selection window; it registers with that window, so swipes reach
 * the window's handler for this type.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection
{
	public class CharacterSelectionSwipeController : SwipePanelController
	{
		[ManagerDependency(typeof(CharacterSelectionWindow))]
		public IControllerManager CharacterSelectionWindow {
			set { BindTo(this, value); }
		}
	}
}
