/*
 * Gives an array of music identifiers for each task type, taken from a serialized list of
 * TrackMusicSettingsSettingsItem rows.
 */
using System;
using System.Linq;
using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [Serializable]
    public sealed class TrackMusicSettings
    {
        /// <summary>
        /// The header template's {0} refers to the row field named "_minigameType" in
        /// TrackMusicSettingsSettingsItem. If that field is renamed, this string has to be updated
        /// to match.
        /// </summary>
        [SerializeField]
        [ItemHeader("Мини - игра: [{0}]", "_minigameType")]
        [Offset(20f)]
        [BackgroundColor("#ffaa7a")]
        private ListWrapper _minigamesMusicSettings;

        #region Свойства
        #region Индексаторы

        /// <summary>
        /// Получение идентификаторов музыки для типа задания
        /// </summary>
        /// <param name="minigameType"></param>
        /// <returns></returns>
        public String[] this[TaskType minigameType]
        {
            get
            {
                TrackMusicSettingsSettingsItem setting = _minigamesMusicSettings.FirstOrDefault(item => item.MinigameType == minigameType);
                // For a task type with no row, FirstOrDefault returns null, and reading MusicId
                // then throws NullReferenceException. On a match, the stored array itself is
                // returned, so changing it changes the settings.
                return setting.MusicId;
            }
        }

        #endregion

        #endregion

        [Serializable]
        private class ListWrapper : AbstractListWrapper<TrackMusicSettingsSettingsItem>
        {}
    }
}
