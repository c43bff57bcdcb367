/*
 * Field attribute that tags a serialized field with a collection item type and with whether the
 * item's name may be overridden. As a Unity PropertyAttribute, an editor property drawer can read
 * it for that field.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [AttributeUsage(AttributeTargets.Field)]
    public class CollectionItemAttribute : PropertyAttribute
    {
        /// <summary>
        /// Тип предмета
        /// </summary>
        public CollectionItemType CollectionItemType { get; private set; }

        /// <summary>
        /// Можно ли переопределять название предмета коллекции.
        /// </summary>
        public Boolean CanRename { get; private set; }

        /// <summary>
        /// canRename defaults to false, so renaming has to be enabled explicitly.
        /// </summary>
        public CollectionItemAttribute(CollectionItemType collectionItemType, Boolean canRename = false)
        {
            CollectionItemType = collectionItemType;
            CanRename = canRename;
        }
    }
}
