using DRARITEC.PatrolQuest.Assets.Scripts.Common;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers
{
	/// <summary>
	/// The skin is reached through ISkinnable.Skin.
	/// </summary>
	public interface IUICharacterController : IAttachable, ISkinnable
	{
		void Destroy();
		void ShowMandala();
		void ToggleCharacterVisibility( bool isVisible );
	}
}
