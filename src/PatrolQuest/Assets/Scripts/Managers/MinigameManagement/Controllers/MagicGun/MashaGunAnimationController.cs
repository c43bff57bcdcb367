/*
 * Character controller whose MagicGunEvent method raises OnShoot. The magic gun controller
 * subscribes to OnShoot to start its shot effect.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.MagicGun
{
    public class MashaGunAnimationController : MinigameCharacterController
    {
        public event Action OnShoot;
        
        private void MagicGunEvent()
        {
            OnShoot();
        }
    }
}
