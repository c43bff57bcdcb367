/*
 * Supplies the resource path template, with {0} and {1} placeholders, for the
 * WindMinigameController prefabs used by AbstractMinigameFactory.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using Controllers.Wind;

    public class WindMinigameFactory : AbstractMinigameFactory<WindMinigameController>
    {
        // Methods
        protected override string GetMinigamePrefabsPath()
        {
            return "Minigames/{0}/ObjectMinigames/{1}/WindMinigame";
        }
    }
}
