/*
 * Serializable pairing of an aspect ratio with a character X position. It exposes the ratio as a
 * two-decimal factor for comparison against the screen.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    [Serializable]
    public class CharacterSlotAspectSettings
    {
        public float CharacterPositionX;
        public Vector2 AspectRatio;

        public decimal AspectFactor
        {
            get
            {
                // A zero height returns 0 and logs an error instead of dividing by zero.
                if(AspectRatio.y == 0)
                {
                    Debug.LogError($"[MinigameAspectSettings::AspectFactor_get] Aspect ration is invalid.");
                    return 0m;
                }   
                
                // For example, 16x10 gives 1.6 and 16x9 gives 1.78.
                return Decimal.Round((decimal)AspectRatio.x / (decimal)AspectRatio.y, 2);
            }
        }
    }
}
