/*
 * Deactivates the assigned object on Awake, so it starts hidden when the scene loads.
 */
using UnityEngine;


namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Dance
{
	public class DanceBossCrutchAnimation : MonoBehaviour
	{
		private void Awake()
		{
			this.hiddenObject.gameObject.SetActive(false);
		}

		[SerializeField]
		private GameObject hiddenObject;
	}
}
