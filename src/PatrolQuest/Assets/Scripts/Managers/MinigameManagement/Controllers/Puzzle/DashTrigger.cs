/*
 * Empty marker component. PuzzleDragElement finds it among its children and toggles its GameObject
 * to show or hide a dash.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Puzzle
{
    public class DashTrigger:MonoBehaviour
    {
        
    }
}
