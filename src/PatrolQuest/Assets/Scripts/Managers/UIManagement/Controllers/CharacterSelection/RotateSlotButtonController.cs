/*
 * Turns a drag across a character carousel slot into a swipe direction. OnBeginDrag records the
 * start point. OnEndDrag ignores moves shorter than 50 pixels, sorts the rest into mostly
 * horizontal or mostly vertical by angle, and publishes the direction on EndRotateObservable.
 * Awake looks up the CharacterCarouselSlot on the parent transform and exposes it as
 * CharacterSlot; if it is missing, the error is only logged.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using SwipeDirection = DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers.SwipePanelController.SwipeDirection;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection
{
	public class RotateSlotButtonController : ButtonClickController, IDragHandler, IBeginDragHandler, IEndDragHandler
	{
		/// <summary>
		/// This is compared against the squared drag length, so 2500 means a drag must span at
		/// least 50 pixels to count.
		/// </summary>
		private const float SwipeDetectionError = 2500.0f;
		private Vector2 _startSwipePosition;
		private readonly Subject<SwipeDirection> _rotateSubject = new Subject<SwipeDirection>();
		private readonly Subject<SwipeDirection> _swipeUpSubject = new Subject<SwipeDirection>();

		[ManagerDependency( typeof(CharacterSelectionWindow) )]
		public IControllerManager CharacterSelectionWindow { set { this.BindTo( this, value ); } }

		public CharacterCarouselSlot CharacterSlot { get; private set; }
		public IObservable<SwipeDirection> EndRotateObservable { get { return this._rotateSubject; } }
		public IObservable<SwipeDirection> EndSwipeUpObservable { get { return this._swipeUpSubject; } }

		public override void Awake()
		{
			CharacterSlot = transform.parent.GetComponent<CharacterCarouselSlot>();
			if( CharacterSlot == null )
			{
				Debug.LogError( "[RotateSlotButtonController::Awake] Failed to find CharacterCarouselSlot component on " + transform.parent );
			}
			base.Awake();
		}

		/// <summary>
		/// Left empty. Implementing IDragHandler is what makes Unity's event system pick this
		/// object as the drag target, so that OnBeginDrag and OnEndDrag reach it.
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

			float dot = Vector3.Dot( direction.normalized, Vector3.right );

			if( direction.sqrMagnitude < SwipeDetectionError ) return;

			SwipeDirection swipeDirection;
			// The absolute value of dot is the cosine to the horizontal, so 0.4 takes anything
			// within about 66 degrees of horizontal. For example, start (100,300) to end (400,310)
			// gives dot near 0.999, and because start.x is smaller the result is Left.
			if( dot >= 0.4f || dot <= -0.4f )
			{
				swipeDirection = ( _startSwipePosition.x > position.x ) ? SwipeDirection.Right : SwipeDirection.Left;
				_rotateSubject.OnNext( swipeDirection );
			}
			else
			{
				swipeDirection = ( _startSwipePosition.y > position.y ) ? SwipeDirection.Up : SwipeDirection.Down;
				_rotateSubject.OnNext( swipeDirection );
			}
		}
	}
}
