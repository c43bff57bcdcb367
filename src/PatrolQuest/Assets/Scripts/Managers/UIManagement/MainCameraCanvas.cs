/*
 * Registers this canvas with the UIManager under the MainCameraCanvas type when the manager is
 * injected.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using UnityDI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement
{
	public class MainCameraCanvas : MainCanvas
	{
		[Dependency]
		public UIManager UIManager { set { Register(this, value); } }
	}
}
