using System;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    /// <summary>
    /// The collection lists an item ID may come from; combined with | in CollectionItemAttribute.
    /// </summary>
    [Flags]
    public enum CollectionItemType
    {
        Major = 1,
        Minor = 2,
        Target = 4,
        Crystal = 8
    }
}
