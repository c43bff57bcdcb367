/*
 * Maps minigame types to music identifiers through an inspector-edited list. The indexer returns
 * the MusicId of the first matching entry, and falls back to a generated name when no entry
 * exists.
 */
using System;
using System.Linq;
using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [Serializable]
    public sealed class MinigameMusicSettings
    {
        #region Вспомогательные поля

        [SerializeField]
        private ListWrapper _minigamesMusicSettings;
        #endregion

        #region Свойства

        #region Индексаторы

        /// <summary>
        /// Получение идентификатора музыки для типа мини-игры
        /// </summary>
        /// <param name="minigameType"></param>
        /// <returns></returns>
        public String this[MinigameTypes minigameType]
        {
            get
            {
                MinigameMusicSettingsItem setting = 
                    _minigamesMusicSettings.FirstOrDefault(item => item.MinigameType == minigameType);
                // The fallback uses the enum value's name, so a value named X yields "X music". A
                // matching entry whose MusicId is null still returns null, not the fallback.
                return setting == null ? minigameType + " music" : setting.MusicId;
            }
        }

        #endregion

        #endregion

        [Serializable]
        private class ListWrapper : AbstractListWrapper<MinigameMusicSettingsItem>
        {}
    }
}
