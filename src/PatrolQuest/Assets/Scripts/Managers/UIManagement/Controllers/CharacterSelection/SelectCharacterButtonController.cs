/*
 * Character slot toggle on the selection screen that tracks availability and selection and
 * switches which character image is visible. Init shows the locked look and clears selection,
 * while SetCharacterAvailable swaps in the unlocked image. The selection state drives one shared
 * scale on the marker and both images. A mostly downward drag is published on
 * EndDragDownObservable. In this class, OnClick is raised only through FireOnClick.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection
{
	public class SelectCharacterButtonController : ToggleClickController, IDragHandler, IBeginDragHandler, IEndDragHandler
	{
		[SerializeField] private CharacterTypes _characterType;
		[SerializeField] private CharacterTypes _magicCharacterType;
		[SerializeField] private GameObject _activeMarker;
		[SerializeField] private Image _characterImage;
		[SerializeField] private Image _characterImageMagic;
		[SerializeField] private Image _lockedCharacterImage;
		[SerializeField] private Image _lockedCharacterImageMagic;

		private readonly Subject<SelectCharacterButtonController> _dragDownSubject = new Subject<SelectCharacterButtonController>();

		private bool _isSelectionActive;
		private Vector2 _startSwipePosition;

		public event Action<SelectCharacterButtonController> OnClick;

		[ManagerDependency( typeof(CharacterSelectionWindow) )]
		public IControllerManager CharacterSelectionWindow { set { this.BindTo( this, value ); } }

		public bool IsAvailable { get; private set; }
		public bool IsInteractable { get; set; }
		public bool IsAnimating { get; set; }
		public bool IsPrepicked { get; set; }
		public bool IsSelectionActive
		{
			get
			{
				return _isSelectionActive;
			}
			set
			{
				_isSelectionActive = value;
				
				float targetScale;
				
				// The scale is 1.0 only when deselected while IsAnimating is set; selecting, or
				// deselecting while not animating, gives 1.3. _activeMarker and both character
				// images are used without null checks, so they must be assigned.
				if( value )
				{
					targetScale = 1.3f;
				}
				else if( IsAnimating )
				{
					targetScale = 1.0f;
				}
				else
				{
					targetScale = 1.3f;
				}
				
				_activeMarker.transform.localScale = Vector3.one * targetScale;
				_characterImage.transform.localScale = Vector3.one * targetScale;
				_characterImageMagic.transform.localScale = Vector3.one * targetScale;
			}
		}
		public CharacterTypes CharacterType { get { return _characterType; } }
		public CharacterTypes MagicCharacterType { get { return _magicCharacterType; } }
		public IObservable<SelectCharacterButtonController> EndDragDownObservable { get { return _dragDownSubject; } }

		public void FireOnClick()
		{
			if( OnClick != null )
			{
				OnClick( this );
			}
		}

		/// <summary>
		/// This does not reset IsAnimating, so the scale that ToggleSelection(false) applies
		/// depends on the earlier IsAnimating value. The locked images are optional and
		/// null-checked; the character images are not.
		/// </summary>
		public void Init()
		{
			ToggleSelection( false );
			IsAvailable = false;
			IsInteractable = true;

			_characterImage.gameObject.SetActive( false );
			_characterImageMagic.gameObject.SetActive( false );

			if( _lockedCharacterImage != null )
			{
				_lockedCharacterImage.gameObject.SetActive( true );
			}
			if( _lockedCharacterImageMagic != null )
			{
				_lockedCharacterImageMagic.gameObject.SetActive( false );
			}
		}

		/// <summary>
		/// IsAnimating is set before IsSelectionActive so that the deselection scale resolves to
		/// 1.0. Swapping these two lines would apply the old IsAnimating value.
		/// </summary>
		public void SetCharacterAvailable()
		{
			IsAvailable = true;
			IsAnimating = true;
			IsSelectionActive = false;

			_characterImage.gameObject.SetActive( true );
			_characterImageMagic.gameObject.SetActive( false );

			if( _lockedCharacterImage != null )
			{
				_lockedCharacterImage.gameObject.SetActive( false );
			}
			if( _lockedCharacterImageMagic != null )
			{
				_lockedCharacterImageMagic.gameObject.SetActive( false );
			}
		}

		/// <summary>
		/// Shows or hides the marker, then lets the IsSelectionActive setter apply the matching
		/// scale.
		/// </summary>
		public void ToggleSelection( bool isSelected )
		{
			_activeMarker.gameObject.SetActive( isSelected );
			IsSelectionActive = isSelected;
		}

		public void Lock()
		{
		}

		/// <summary>
		/// Left empty; implementing IDragHandler lets Unity's event system route the begin-drag and
		/// end-drag events here.
		/// </summary>
		public void OnDrag( PointerEventData eventData )
		{
		}

		public void OnBeginDrag( PointerEventData eventData )
		{
			_startSwipePosition = eventData.position;
		}

		public void OnEndDrag( PointerEventData eventData )
		{
			Vector2 position = eventData.position;
			Vector2 direction = position - _startSwipePosition;

			float dot = Vector3.Dot( direction.normalized, Vector3.down );

			// The 0.5 threshold accepts drags within 60 degrees of straight down, with no minimum
			// length. For example, start (200,400) to end (210,300) gives dot near 0.995 and
			// emits, while a zero-length drag normalizes to zero and does not.
			if( dot > 0.5f )
			{
				_dragDownSubject.OnNext( this );
			}
		}
	}
}
