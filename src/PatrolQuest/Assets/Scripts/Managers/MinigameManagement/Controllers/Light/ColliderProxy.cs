/*
 * Forwards Unity's mouse-down and mouse-up callbacks on this object's collider to C# events, so
 * other components can react to taps without a collider of their own; with no subscribers nothing
 * happens.
 */
using System;
using UnityEngine;


namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light
{
    public class ColliderProxy : MonoBehaviour
    {
        public event Action OnMouseDownAction;
        public event Action OnMouseUpAction;

        private void OnMouseDown()
        {
            if (OnMouseDownAction != null)
            {
                OnMouseDownAction();
            }
        }

        private void OnMouseUp()
        {
            if (OnMouseUpAction != null)
            {
                OnMouseUpAction();
            }
        }
    }
}
