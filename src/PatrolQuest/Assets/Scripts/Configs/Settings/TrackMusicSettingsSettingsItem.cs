/*
 * Serialized row binding a task type to an array of music identifiers. TrackMusicSettings returns
 * that array for the matching task type.
 */
using System;
using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [Serializable]
    public sealed class TrackMusicSettingsSettingsItem
    {
        [SerializeField]
        private TaskType _minigameType;

        /// <summary>
        /// Because this is an array, one task type can hold any number of identifiers, including
        /// none. MusicId returns this same array, not a copy.
        /// </summary>
        [CustomTextField(TextAnchor.MiddleCenter, FontStyle.Bold)]
        [SerializeField]
        private String[] _musicID;

        #region Свойства

        /// <summary>
        /// Тип минигрупы
        /// </summary>
        public TaskType MinigameType => _minigameType;

        /// <summary>
        /// Идентификатор музыки
        /// </summary>
        public String[] MusicId => _musicID;

        #endregion
    }
}
