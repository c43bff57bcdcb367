/*
 * Play button for character selection that adds nothing to ButtonClickController. It only passes
 * the injected character selection window manager to BindTo, together with itself.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection
{
	public class PlayButtonController : ButtonClickController
	{
		[ManagerDependency( typeof(CharacterSelectionWindow) )]
		public IControllerManager CharacterSelectionWindow{ set{ this.BindTo( this, value ); } }	
	}
}
