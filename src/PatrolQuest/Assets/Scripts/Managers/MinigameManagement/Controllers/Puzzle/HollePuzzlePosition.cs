/*
 * Holds a PuzzlePositionType chosen in the Inspector and exposes it read-only through Position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Puzzle
{
    public class HollePuzzlePosition : MonoBehaviour
    {
        [SerializeField] private PuzzlePositionType position;

        public PuzzlePositionType Position { get { return position; } }
    }
}
