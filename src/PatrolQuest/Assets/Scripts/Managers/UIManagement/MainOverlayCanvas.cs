/*
 * Registers this canvas with the UIManager under the MainOverlayCanvas type when the manager is
 * injected.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using UnityDI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement
{
	public class MainOverlayCanvas : MainCanvas
	{
		[Dependency]
		public UIManager UIManager { set { Register(this, value); } }
	}
}
