using DRARITEC.PatrolQuest.Assets.Scripts.Common;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers
{
    /// <summary>
    /// A character created for a minigame: the factory dresses it through ISkinnable.
    /// </summary>
    public interface IMinigameCharacterController : IAttachable, ISkinnable
    {
    }
}
