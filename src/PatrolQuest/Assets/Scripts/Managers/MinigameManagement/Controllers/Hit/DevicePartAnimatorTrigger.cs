using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Hit
{
    /// <summary>
    /// Hit minigame logic
    /// </summary>
    public class DevicePartAnimatorTrigger : MonoBehaviour { }
}
