using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Locations
{
    /// <summary>
    /// Field-only inspector attribute that marks a string field as a location ID (a LocationTypes
    /// name), like CollectionItemAttribute does for collection item IDs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocationAttribute : PropertyAttribute
    {
        public LocationAttribute(Boolean canRename)
        {
            CanRename = canRename;
        }

        public Boolean CanRename { get; private set; }
    }
}
