/*
 * Empty component that the magic gun controller searches for under the minigame object to find the
 * shot target.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.MagicGun
{
    public class MagicGunTargetObjectTrigger : MonoBehaviour
    {
    }
}
