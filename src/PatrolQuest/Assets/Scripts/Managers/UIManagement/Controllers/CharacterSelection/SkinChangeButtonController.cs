/*
 * Skin-change button whose kind is chosen in the inspector. ButtonType tells the next, previous,
 * locked and locked-character buttons apart, even though they share this single click controller
 * class.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection
{
	public class SkinChangeButtonController : ButtonClickController
	{
		public enum ButtonTypes
		{
			Next,
			Previous,
			Locked,
			LockedGirl,
		}

		[SerializeField] private ButtonTypes _buttonType;

		[ManagerDependency( typeof(CharacterSelectionWindow) )]
		public IControllerManager CharacterSelectionWindow { set { this.BindTo( this, value ); } }

		public ButtonTypes ButtonType { get { return this._buttonType; } }
	}

}
