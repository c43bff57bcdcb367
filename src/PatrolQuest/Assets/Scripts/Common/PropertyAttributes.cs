/*
 * Defines inspector attributes: one marks a string as a sorting layer, and one names a lock member
 * on a target type that guards a field.
 */
using UnityEngine;
using System;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
    public class SortingLayerPropertyAttribute : PropertyAttribute { }

    public class LockablePropertyAttribute : PropertyAttribute
    {
        public LockablePropertyAttribute(Type targetType, string lockValueName)
        {
            TargetType = targetType;
            LockValueName = lockValueName;
        }

        public Type TargetType { get; private set; }
        public string LockValueName { get; private set; }
    }
}
