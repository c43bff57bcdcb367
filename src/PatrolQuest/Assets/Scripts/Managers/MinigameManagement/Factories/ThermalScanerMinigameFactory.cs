/*
 * Supplies the resource path template, with {0} and {1} placeholders, for
 * ThermalScanerMinigameController prefabs that the generic AbstractMinigameFactory works with.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using Controllers.ThermalScaner;

    public class ThermalScanerMinigameFactory : AbstractMinigameFactory<ThermalScanerMinigameController>
    {
        // Methods
        protected override string GetMinigamePrefabsPath()
        {
            return "Minigames/{0}/ObjectMinigames/{1}/ThermalScanerMinigame";
        }
    }
}
