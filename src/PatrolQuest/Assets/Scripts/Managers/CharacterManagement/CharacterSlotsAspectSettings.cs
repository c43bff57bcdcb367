/*
 * Holds one aspect ratio and the x offset to use for it, and turns the ratio into a two-decimal
 * factor for comparison with the screen.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement
{
    [Serializable]
    public class CharacterSlotsAspectSettings
    {
        public float XOffset;
        public Vector2 AspectRatio;

        public decimal AspectFactor
        {
            get
            {
                if (AspectRatio.y == 0f)
                {
                    Debug.LogError("[CharacterSlotsAspectSettings::AspectFactor_get] Aspect ratio is invalid.");
                    return 0M;
                }

                // Rounded to two places to match the screen factor, e.g. 533:276 gives 1.93 and
                // 4:3 gives 1.33.
                return decimal.Round((decimal)AspectRatio.x / (decimal)AspectRatio.y, 2);
            }
        }
    }
}
