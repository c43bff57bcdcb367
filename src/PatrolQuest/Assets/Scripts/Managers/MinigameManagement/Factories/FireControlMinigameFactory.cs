/*
 * Supplies the resource path template, with {0} and {1} placeholders, for the
 * FireControlMinigameController prefabs that AbstractMinigameFactory works with.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using Controllers.FireControl;

    public class FireControlMinigameFactory : AbstractMinigameFactory<FireControlMinigameController>
    {
        // Methods
        protected override string GetMinigamePrefabsPath()
        {
            return "Minigames/{0}/ObjectMinigames/{1}/FireControlMinigame";
        }
    }
}
