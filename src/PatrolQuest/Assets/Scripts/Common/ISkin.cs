using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
    /// <summary>
    /// A character's skin: Name is the character's object name (a CharacterTypes name) and
    /// SetSkin dresses it in a skin material.
    /// </summary>
    public interface ISkin
    {
        string Name { get; }

        void SetSkin(Material material);
    }
}
