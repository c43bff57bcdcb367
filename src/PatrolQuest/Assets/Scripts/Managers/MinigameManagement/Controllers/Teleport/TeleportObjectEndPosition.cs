/*
 * Marker component whose position is the item's finish destination.
 */
using UnityEngine;
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Teleport
{
    public class TeleportObjectEndPosition : MonoBehaviour
    {
    }
}
