using DRARITEC.PatrolQuest.Assets.Scripts.Common;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers
{
	/// <summary>
	/// Skins arrive as a path string through ISkinnable.ApplySkin.
	/// </summary>
	public interface IUICharacterController : IAttachable, ISkinnable
	{
		void Destroy();
		void ShowMandala();
		void ToggleCharacterVisibility( bool isVisible );
	}
}
