/*
 * Empty marker component; the ice piece informer finds its dash hint by this type.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.IcePiece
{
    public class IceDashTrigger : MonoBehaviour { }
}
