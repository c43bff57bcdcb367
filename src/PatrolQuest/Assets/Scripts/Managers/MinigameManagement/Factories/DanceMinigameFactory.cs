/*
 * Supplies the resource path template, with {0} and {1} placeholders, for the
 * DanceMinigameController prefabs used by AbstractMinigameFactory.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using Controllers.Dance;

    public class DanceMinigameFactory : AbstractMinigameFactory<DanceMinigameController>
    {
        // Methods
        protected override string GetMinigamePrefabsPath()
        {
            return "Minigames/{0}/ObjectMinigames/{1}/DanceMinigame";
        }
    }
}
