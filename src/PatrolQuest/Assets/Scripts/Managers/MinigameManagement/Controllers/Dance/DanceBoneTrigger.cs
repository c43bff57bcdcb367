/*
 * Empty MonoBehaviour with no members or behaviour of its own.
 */
using UnityEngine;


namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Dance
{
	public class DanceBoneTrigger : MonoBehaviour
	{
	
	}
}
