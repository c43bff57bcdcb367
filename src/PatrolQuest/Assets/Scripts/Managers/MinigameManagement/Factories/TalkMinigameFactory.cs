/*
 * Supplies the resource path template, with {0} and {1} placeholders, for the
 * TalkMinigameController prefabs used by AbstractMinigameFactory.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories
{
    using Controllers.Talk;

    public class TalkMinigameFactory : AbstractMinigameFactory<TalkMinigameController>
    {
        // Methods
        protected override string GetMinigamePrefabsPath()
        {
            return "Minigames/{0}/ObjectMinigames/{1}/TalkMinigame";
        }
    }
}
