/*
 * Supplies the resource path template, with {0} and {1} placeholders, for the
 * LeverMinigameController prefabs used by AbstractMinigameFactory.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using Controllers.Lever;

    public class LeverMinigameFactory : AbstractMinigameFactory<LeverMinigameController>
    {
        // Methods
        protected override string GetMinigamePrefabsPath()
        {
            return "Minigames/{0}/ObjectMinigames/{1}/LeverMinigame";
        }
    }
}
