/*
 * Hides its own sprite on `Awake`, so the point where the ice piece comes to rest stays invisible.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.IcePiece
{
    public class IcePieceDragEndTrigger : MonoBehaviour
    {
        private void Awake()
        {
            var sprite = transform.GetComponent<SpriteRenderer>();
            if(sprite != null)
            {
                sprite.enabled = false;
            }
        }
    }
}
