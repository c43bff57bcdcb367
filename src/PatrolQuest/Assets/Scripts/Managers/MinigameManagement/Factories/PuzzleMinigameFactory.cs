namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using Controllers.Puzzle;

    public class PuzzleMinigameFactory : AbstractMinigameFactory<PuzzleMinigameController>
    {
        // Methods
        protected override string GetMinigamePrefabsPath()
        {
            // Format string with two placeholders; the last folder names the puzzle prefabs.
            return "Minigames/{0}/ObjectMinigames/{1}/PuzzleMinigame";
        }
    }
}
