/*
 * Converts both enum values to int and returns true when every bit of the flag is set, so a zero
 * flag always yields true.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
    public static class EnumExtentions
    {
        public static bool HasFlag(this Enum combinedValue, Enum flagValue)
        {
            int intCombinedValue = Convert.ToInt32(combinedValue);
            int intFlagValue = Convert.ToInt32(flagValue);

            return (intCombinedValue & intFlagValue) == intFlagValue;
        }
    }
}
