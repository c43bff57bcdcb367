/*
 * Serialized pair of a track type string and a music identifier. MusicID exposes the stored
 * _trackMusic field, and TrackCollectionSettings matches TrackType by exact string equality.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [Serializable]
    public sealed class TrackCollectionSettingsItem
    {
        [SerializeField]
        private String _trackType;
        [SerializeField]
        private String _trackMusic;

        #region Свойства

        /// <summary>
        /// Тип трека
        /// </summary>
        public String TrackType => _trackType;

        /// <summary>
        /// Идентификатор музыки
        /// </summary>
        public String MusicID => _trackMusic;

        #endregion
    }
}
