/*
 * Turns a drag on this panel into a swipe event. The drag's start position is recorded, and on
 * release a long enough drag publishes its delta. Each subscriber then sets Swipe from that delta
 * and calls its registered handler.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers
{
	[RequireComponent(typeof(Image))]
	public abstract class SwipePanelController : BindableComponent, IDragHandler, IBeginDragHandler, IEndDragHandler, IController
	{
		/// <summary>
		/// Compared with the squared drag length, so a swipe needs a drag longer than 50 units (50
		/// squared is 2500).
		/// </summary>
		private const float SwipeDetectionError = 2500f;

		private Subject<Vector2> _swipeSubject = new Subject<Vector2>();

		private Vector2 _startPosition;

		/// <summary>
		/// Reads as Up, the default enum value, until the first swipe.
		/// </summary>
		public SwipeDirection Swipe { get; private set; }

		public void OnBeginDrag(PointerEventData eventData)
		{
			_startPosition = eventData.position;
		}

		public void OnDrag(PointerEventData eventData)
		{

		}

		public void OnEndDrag(PointerEventData eventData)
		{
			var endPosition = eventData.position;
			var dragDelta = endPosition - _startPosition; 
			if (dragDelta.sqrMagnitude > SwipeDetectionError)
			{
				_swipeSubject.OnNext(dragDelta);
			}
		}

		public void RegisterHandler<TController>(Action<TController> handler, TController controller)
			where TController : IController
		{
			_swipeSubject.Subscribe(dragDelta =>
			{
				Swipe = GetSwipeDirection(dragDelta);
				handler.Invoke(controller);
			})
			.AddTo(this);
		}

		/// <summary>
		/// Horizontal wins ties: (-60, 40) gives Left, (30, -80) gives Down, (40, 40) gives Right.
		/// The result is always one of the four directions.
		/// </summary>
		private SwipeDirection GetSwipeDirection(Vector2 dragDelta)
		{
			var direction = SwipeDirection.Right;

			var deltaX = dragDelta.x;
			var deltaY = dragDelta.y;

			if (Math.Abs(deltaX) >= Mathf.Abs(deltaY))
			{
				if (deltaX < 0)
				{
					direction = SwipeDirection.Left;
				}
			}
			else
			{
				if (deltaY >= 0)
				{
					direction = SwipeDirection.Up;
				}else
				{
					direction = SwipeDirection.Down;
				}
			}

			return direction;
		}

		public enum SwipeDirection
		{
			Up,
			Down,
			Left,
			Right,
			// Last, so the serialized values of the four directions are unchanged.
			None
		}
	}
}
