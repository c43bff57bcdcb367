/*
 * Base for full windows: when a MainMenuUIController is assigned, its setter hides five main menu
 * buttons (back, collection, options, play and buy) by passing their controller types with
 * visibility false.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement
{
	public abstract class AbstractWindow : AbstractControllerManager
	{
		[ManagerControls(ManagerControlsPosition.LastSibling)]
		public virtual MainMenuUIController MainMenuUIController
		{
			set
			{
				value.SetButtonsVisibility(false,
					typeof(MainMenuBackButtonController),
					typeof(MainMenuCollectionButtonController),
					typeof(MainMenuOptionsButtonController),
					typeof(MainMenuPlayButtonController),
					typeof(MainMenuBuyButtonController)
				);
			}
		}
	}
}
