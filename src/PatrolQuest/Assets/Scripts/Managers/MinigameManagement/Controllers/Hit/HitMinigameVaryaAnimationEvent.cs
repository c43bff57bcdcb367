/*
 * Re-raises `OnHit` and `OnBlock` when its private handlers are invoked by name, as Unity
 * animation events do. The hit minigame controller subscribes to both events.
 */
using System;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Hit
{
    public class HitMinigameVaryaAnimationEvent: MinigameCharacterController
    {
        public  event Action OnHit;
        public  event Action OnBlock;

        private void OnHitEvent()
        {
            OnHit?.Invoke();
        }

        private void OnBlockEvent()
        {
            OnBlock?.Invoke();
        }
    }
}
