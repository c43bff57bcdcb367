/*
 * Button controller with no logic beyond its ButtonClickController base. Its write-only dependency
 * hands the injected character selection window manager straight to BindTo.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection
{
	public class OpenPromocodesButton : ButtonClickController
	{
		[ManagerDependency( typeof(CharacterSelectionWindow) )]
		public IControllerManager CharacterSelectionWindow{ set{ this.BindTo( this, value ); } }	
	}
}
