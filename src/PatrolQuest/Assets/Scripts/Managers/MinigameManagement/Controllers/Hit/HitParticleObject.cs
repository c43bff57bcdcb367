using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Hit
{
    /// <summary>
    /// Require ParticleSystem component on object
    /// Hit minigame logic
    /// </summary>
    public class HitParticleObject : MonoBehaviour { }
}
