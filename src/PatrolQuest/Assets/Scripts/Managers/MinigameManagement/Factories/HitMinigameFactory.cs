/*
 * Supplies the resource path template, with {0} and {1} placeholders, for the
 * HitMinigameController prefabs used by AbstractMinigameFactory.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using Controllers.Hit;

    public class HitMinigameFactory : AbstractMinigameFactory<HitMinigameController>
    {
        // Methods
        protected override string GetMinigamePrefabsPath()
        {
            return "Minigames/{0}/ObjectMinigames/{1}/HitMinigame";
        }
    }
}
