/*
 * Base informer for the magic gun minigame. It exposes whether hit effects should be visible and
 * offers empty finish hooks that the boss-specific informers override.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.MagicGun
{
    public class MagicGunInformer : AbstractMinigameInformer
    {
        [SerializeField] private bool _isCreateEffect = true;

        public bool IsCreateEffect => _isCreateEffect;

        public override void PlayFinishAnimation()
        {
        }

        public virtual void PlayFinishStart()
        {
        }

        public virtual void PlayFinishEnd()
        {
        }
    }
}
