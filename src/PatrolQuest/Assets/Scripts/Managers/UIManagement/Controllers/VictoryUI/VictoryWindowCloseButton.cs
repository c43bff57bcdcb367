using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI
{
	/// <summary>
	/// Контроллер кнопки закрытия окна победы.
	/// </summary>
	public class VictoryWindowCloseButton : ButtonClickController
	{
		///  <summary>
		///  Контроллер окна победы.
		///  </summary>
		[ManagerDependency(typeof(VictoryWindow))]
		public IControllerManager VictoryWindow { set { this.BindTo(this, value); } }
	}
}
