/*
 * Supplies the resource path template, with {0} and {1} placeholders, for FlightMinigameController
 * prefabs used by the generic AbstractMinigameFactory.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using Controllers.Flight;

    public class FlightMinigameFactory : AbstractMinigameFactory<FlightMinigameController>
    {
        // Methods
        protected override string GetMinigamePrefabsPath()
        {
            return "Minigames/{0}/ObjectMinigames/{1}/FlightMinigame";
        }
    }
}
