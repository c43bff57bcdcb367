/*
 * Forwards pointer down, up, click and drag events on a child object to one OnActivate event,
 * which DanceObjectButton subscribes to in Awake and routes into its one-time trigger.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Dance
{
	public class DanceObjectButtonColliderProxy : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IDragHandler, IPointerUpHandler
	{
		/// <summary>
		/// Raised without a null check, so a subscriber must be attached before any input arrives;
		/// DanceObjectButton attaches in Awake.
		/// </summary>
		public event Action OnActivate;



		#region IDragHandler implementation

		public void OnDrag (PointerEventData eventData)
		{
			OnActivate();
		}

		#endregion

		#region IPointerClickHandler implementation

		public void OnPointerClick (PointerEventData eventData)
		{
			OnActivate();
		}

		#endregion

		#region IPointerDownHandler implementation

		public void OnPointerDown (PointerEventData eventData)
		{
			OnActivate();
		}

		#endregion

		#region IPointerUpHandler implementation

		public void OnPointerUp (PointerEventData eventData)
		{
			OnActivate();
		}

		#endregion

		public void OnMouseUp()
		{
			
		}
	}
}
