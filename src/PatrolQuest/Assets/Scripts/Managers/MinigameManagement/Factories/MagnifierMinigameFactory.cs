/*
 * Supplies the resource path template, with {0} and {1} placeholders, for
 * MagnifierMinigameController prefabs used by the generic AbstractMinigameFactory.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using Controllers.Magnifier;

    public class MagnifierMinigameFactory : AbstractMinigameFactory<MagnifierMinigameController>
    {
        // Methods
        protected override string GetMinigamePrefabsPath()
        {
            return "Minigames/{0}/ObjectMinigames/{1}/MagnifierMinigame";
        }
    }
}
