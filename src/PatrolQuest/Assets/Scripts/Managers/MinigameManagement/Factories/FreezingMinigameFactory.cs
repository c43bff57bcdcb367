/*
 * Supplies the resource path template, with {0} and {1} placeholders, for
 * FreezingMinigameController prefabs used by the generic AbstractMinigameFactory.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using Controllers.Freezing;

    public class FreezingMinigameFactory : AbstractMinigameFactory<FreezingMinigameController>
    {
        // Methods
        protected override string GetMinigamePrefabsPath()
        {
            return "Minigames/{0}/ObjectMinigames/{1}/FreezingMinigame";
        }
    }
}
