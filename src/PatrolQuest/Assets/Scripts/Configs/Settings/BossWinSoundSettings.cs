/*
 * Looks up the win sound ID for a boss name in a serialized list, using the first entry whose
 * BossType matches.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    using System;
    using System.Linq;
    using UnityEngine;
    using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;

    [Serializable]
    public sealed class BossWinSoundSettings
    {
        [SerializeField]
        private ListWrapper _bossWinSoundSettings;

        [Serializable]
        private class ListWrapper : AbstractListWrapper<BossWinSoundSettingsItem>
        {
        }

        public string this[string bossType]
        {
            get
            {
                var setting = this._bossWinSoundSettings.FirstOrDefault(item => item.BossType == bossType);
                // With no match, returns the boss name plus " sound", so "Dragon" yields "Dragon
                // sound".
                return setting == null ? bossType + " sound" : setting.SoundID;
            }
        }
    }
}
