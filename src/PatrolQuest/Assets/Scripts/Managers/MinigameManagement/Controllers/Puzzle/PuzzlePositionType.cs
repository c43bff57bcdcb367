/*
 * Names three puzzle positions: top, center and bottom.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Puzzle
{
	public enum PuzzlePositionType
	{
		Top,
		Center,
		Bottom
	}
}
