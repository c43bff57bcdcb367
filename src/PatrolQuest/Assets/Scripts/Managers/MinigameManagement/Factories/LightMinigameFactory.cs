/*
 * Supplies the resource path template, with {0} and {1} placeholders, for the
 * LightMinigameController prefabs used by AbstractMinigameFactory.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using Controllers.Light;

    public class LightMinigameFactory : AbstractMinigameFactory<LightMinigameController>
    {
        // Methods
        protected override string GetMinigamePrefabsPath()
        {
            return "Minigames/{0}/ObjectMinigames/{1}/LightMinigame";
        }
    }
}
