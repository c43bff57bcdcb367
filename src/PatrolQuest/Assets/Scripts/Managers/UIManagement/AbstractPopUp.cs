/*
 * Base for pop-up windows; on top of AbstractWindow it requires a set-only PopUpBackground
 * property, tagged with the FirstSibling manager-controls position.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Common;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement
{
	public abstract class AbstractPopUp : AbstractWindow
	{
		[ManagerControls(ManagerControlsPosition.FirstSibling)]
		public abstract PopUpBackground PopUpBackground { set; }
	}
}
