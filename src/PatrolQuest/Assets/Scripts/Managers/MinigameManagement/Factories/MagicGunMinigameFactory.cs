/*
 * Supplies the resource path template, with {0} and {1} placeholders, for
 * MagicGunMinigameController prefabs used by the generic AbstractMinigameFactory.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using Controllers.MagicGun;

    public class MagicGunMinigameFactory : AbstractMinigameFactory<MagicGunMinigameController>
    {
        // Methods
        protected override string GetMinigamePrefabsPath()
        {
            return "Minigames/{0}/ObjectMinigames/{1}/MagicGunMinigame";
        }
    }
}
