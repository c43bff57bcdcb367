using UnityEngine;
using UnityEngine.EventSystems;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Dance
{
	/// <summary>
	/// The same button reacts to pointer down, up, click and drag, and also to its child collider
	/// proxy; _isTrigger makes it report only once per button.
	/// </summary>
	public class DanceObjectButton : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IDragHandler, IPointerUpHandler
	{
		
		public TrailRenderer Trail
		{
			get { return trail; }
		}

		/// <summary>
		/// On button click event.
		/// </summary>
		public event System.Action ActionOnComplete;

		[SerializeField]
		private TrailRenderer trail;
		private bool _isTrigger;
		private DanceObjectButtonColliderProxy _collider;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake()
		{
			this._collider = transform.GetComponentInChildren<DanceObjectButtonColliderProxy>();
			this._collider.OnActivate += ActivateTrigger;
		}

		/// <summary>
		/// Activates the trigger.
		/// </summary>
		private void ActivateTrigger()
		{
			// Down, drag, up and click all arrive during a single tap; only the first one counts,
			// so one tap takes exactly one hit point.
			if(this._isTrigger)
				return;
            
			this._isTrigger = true;

			if (ActionOnComplete != null)
			{
				ActionOnComplete();
			}
		}
		#region IPointerDownHandler implementation

		/// <summary>
		/// Raises the pointer down event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerDown(PointerEventData eventData)
		{
			ActivateTrigger();
		}

		#endregion

		#region IPointerUpHandler implementation

		/// <summary>
		/// Raises the pointer up event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerUp(PointerEventData eventData)
		{
			ActivateTrigger();
		}

		#endregion

		#region IPointerClickHandler implementation

		/// <summary>
		/// Raises the pointer click event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerClick(PointerEventData eventData)
		{
            
			ActivateTrigger();
		}

		#endregion

		#region IDragHandler implementation

		/// <summary>
		/// Raises the drag event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnDrag(PointerEventData eventData)
		{
			ActivateTrigger();
		}


		#endregion
	}
}
