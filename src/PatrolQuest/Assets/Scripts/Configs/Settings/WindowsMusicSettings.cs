/*
 * Maps window type strings to music identifiers from a serialized list of WindowsMusicSettingsItem
 * rows. When no row matches, it returns a generated name.
 */
using System;
using System.Linq;

using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [Serializable]
    public sealed class WindowsMusicSettings
    {
        #region Settings

        [SerializeField]
        private ListWrapper _windowMusicSettings;

        #endregion Settings

        #region Properties

        /// <summary>
        /// Получение идентификатора музыки для типа окна.
        /// </summary>
        /// <param name="windowType">Тип окна.</param>
        public string this[string windowType]
        {
            get
            {
                WindowsMusicSettingsItem setting = _windowMusicSettings.FirstOrDefault(item => item.WindowType == windowType);
                // The fallback appends " music " with a trailing space, so "Shop" yields "Shop
                // music ". A matching row with a null MusicID returns null.
                return setting == null ? windowType + " music " : setting.MusicID;
            }
        }

        #endregion Properties

        [Serializable]
        private class ListWrapper : AbstractListWrapper<WindowsMusicSettingsItem>
        {}
    }
}
