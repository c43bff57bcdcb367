/*
 * Looks up sound identifiers by minigame object name in a serialized list of
 * MinigameObjectsSoundSettingsItem rows. When an object is not listed, it returns a generated
 * fallback name.
 */
using System;
using System.Linq;
using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [Serializable]
    public sealed class MinigameObjectsSoundSettings
    {
        #region Вспомогательные поля
        [SerializeField]
        private ListWrapper _minigameSoundSettings;
        #endregion

        #region Свойства

        #region Индексаторы

        /// <summary>
        /// Получение идентификатора звука минигруппы и элемента минигруппы
        /// </summary>
        /// <param name="minigameType"></param>
        /// <returns></returns>
        public String this[String minigameType]
        {
            get
            {
                // Despite the parameter name, the key is compared with each row's MinigameObject
                // string, using ordinal string equality.
                MinigameObjectsSoundSettingsItem setting = _minigameSoundSettings.FirstOrDefault(item => item.MinigameObject == minigameType);
                // An unlisted key "Door" yields "Door sound". A listed row with a null SoundID
                // returns null, not the fallback.
                return setting == null ? minigameType + " sound" : setting.SoundID;
            }
        }

        #endregion

        #endregion

        [Serializable]
        private class ListWrapper : AbstractListWrapper<MinigameObjectsSoundSettingsItem>
        {}
    }
}
