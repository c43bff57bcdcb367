/*
 * Supplies the resource path template, with {0} and {1} placeholders, for
 * NatureControlMinigameController prefabs that the generic AbstractMinigameFactory works with.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using Controllers.NatureControl;

    public class NatureControlMinigameFactory : AbstractMinigameFactory<NatureControlMinigameController>
    {
        // Methods
        protected override string GetMinigamePrefabsPath()
        {
            return "Minigames/{0}/ObjectMinigames/{1}/NatureControlMinigame";
        }
    }
}
