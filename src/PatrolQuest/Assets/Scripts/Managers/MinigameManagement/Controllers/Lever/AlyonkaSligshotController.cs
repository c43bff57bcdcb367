/*
 * Raises OnShoot whenever OnShotAnimationEvent is called and exposes BulletPosition, the object
 * where LeverMinigameController spawns each slingshot bullet before launching it.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Lever
{

    public class AlyonkaSligshotController : MonoBehaviour
    {

        [SerializeField]
        private GameObject bulletPosition;
        public GameObject BulletPosition { get { return bulletPosition; } }

        public event Action OnShoot;

        public void OnShotAnimationEvent()
        {
            OnShoot.Invoke();
        }
    }
}
