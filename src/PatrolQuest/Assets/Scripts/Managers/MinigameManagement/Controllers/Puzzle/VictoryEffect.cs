/*
 * Empty component with no fields or methods; it only marks the GameObject it is attached to.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Puzzle
{
    public class VictoryEffect : MonoBehaviour
    {
        
        
    }
}
