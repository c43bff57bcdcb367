/*
 * Serializable minigame layout data: a collider x value and an aspect ratio whose factor is x
 * divided by y, rounded to two decimals.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    [Serializable]
    public class MinigameAspectSettings
    {
        /// <summary>
        /// For example, 16:9 gives 1.78; a zero height logs an error and returns 0.
        /// </summary>
        public decimal AspectFactor
        {
            get
            {
                if (AspectRatio.y == 0.0)
                {
                    Debug.LogError("[MinigameAspectSettings::AspectFactor_get] Aspect ration is invalid.");
                    return default;
                }

                return Decimal.Round((decimal)AspectRatio.x / (decimal)AspectRatio.y, 2);
            }
        }

        public float ColliderX;
        public Vector2 AspectRatio;
    }
}
