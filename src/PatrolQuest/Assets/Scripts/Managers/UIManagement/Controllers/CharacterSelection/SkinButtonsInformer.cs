/*
 * Controls the skin-change panel for a character. It either shows the next and previous buttons
 * with that character's skin image, or shows a locked-character button instead. The skin lock
 * state lives in the lock button's own active flag: ToggleLocked sets it and announces it through
 * OnLockButtonToggle, and IsCurrentSkinLocked reads it back. The type-to-image map is built in
 * Awake, so the toggle methods need Awake to have run.
 */
using static DRARITEC.PatrolQuest.Assets.Scripts.Common.Delegates;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection
{
	public class SkinButtonsInformer : MonoBehaviour
	{
		[SerializeField] private Image _alyonkaSkinImage;
		[SerializeField] private Image _snejkaSkinImage;
		[SerializeField] private Image _varyaSkinImage;
		[SerializeField] private Image _mashaSkinImage;

		[SerializeField] private GameObject _skinChangeRoot;
		[SerializeField] private GameObject _nextButton;
		[SerializeField] private GameObject _prevButton;
		[SerializeField] private GameObject _lockButton;
		[SerializeField] private GameObject _lockedGirlButton;

		private Dictionary<CharacterTypes, Image> _characterImages;

		public event BoolEventHandler OnLockButtonToggle;
		public bool IsCurrentSkinLocked { get { return this._lockButton.activeSelf; } }

		private void Awake()
		{
			_characterImages = new Dictionary<CharacterTypes, Image>
							   {
								   { CharacterTypes.Alyonka, _alyonkaSkinImage },
								   { CharacterTypes.Sneshka, _snejkaSkinImage },
								   { CharacterTypes.Varya, _varyaSkinImage },
								   { CharacterTypes.Masha, _mashaSkinImage }
							   };
		}

		/// <summary>
		/// Hides every skin image whatever the flag. With isLocked true, the root and only the
		/// locked-character button show; otherwise the navigation and lock buttons are enabled but
		/// the root is hidden.
		/// </summary>
		public void ToggleLockedGirlButton( bool isLocked )
		{
			_skinChangeRoot.SetActive( isLocked );
			foreach( var pair in _characterImages )
			{
				pair.Value.gameObject.SetActive( false );
			}
			_nextButton.SetActive( !isLocked );
			_prevButton.SetActive( !isLocked );
			_lockButton.SetActive( !isLocked );
			_lockedGirlButton.SetActive( isLocked );
		}

		public void ToggleButtons( bool isActive, CharacterTypes characterType = CharacterTypes.Default )
		{
			// Types for which IsFairyTypeCharacter is true leave the whole panel untouched,
			// including the root.
			if( characterType.IsFairyTypeCharacter() )
			{
				return;
			}
			
			_skinChangeRoot.SetActive( isActive );

			// Hiding the panel, or passing a Default type, only sets the root and leaves the child
			// buttons and images as they were.
			if( !isActive || characterType == CharacterTypes.Default )
			{
				return;
			}

			_nextButton.SetActive( isActive );
			_prevButton.SetActive( isActive );
			_lockedGirlButton.SetActive( false );

			// Only the image for characterType stays visible; a type with no entry in the map
			// hides all four.
			foreach( var pair in _characterImages )
			{
				pair.Value.gameObject.SetActive( pair.Key == characterType );
			}
		}

		public void ToggleLocked( bool isLocked )
		{
			_lockButton.SetActive( isLocked );
			if( OnLockButtonToggle != null )
			{
				OnLockButtonToggle( isLocked );
			}
		}
	}
}
