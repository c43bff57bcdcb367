/*
 * Supplies the resource path template, with {0} and {1} placeholders, for
 * IcePieceMinigameController prefabs used by the generic AbstractMinigameFactory.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using Controllers.IcePiece;

    public class IcePieceMinigameFactory : AbstractMinigameFactory<IcePieceMinigameController>
    {
        // Methods
        protected override string GetMinigamePrefabsPath()
        {
            return "Minigames/{0}/ObjectMinigames/{1}/IcePieceMinigame";
        }
    }
}
