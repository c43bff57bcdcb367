/*
 * Marks a possible teleport destination whose sprite is hidden on Awake and shown again by
 * ShowPosition; with no SpriteRenderer both steps do nothing.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Teleport
{
    public class RandomTeleportPosition : MonoBehaviour
    {
        private SpriteRenderer _sprite;

        private void Awake()
        {
            _sprite = transform.GetComponent<SpriteRenderer>();
            if (_sprite != null)
            {
                _sprite.enabled = false;
            }
        }

        public void ShowPosition()
        {
            if (_sprite != null)
            {
                _sprite.enabled = true;
            }
        }
    }
}
