/*
 * One serialized row pairing a minigame type with a music identifier. MinigameMusicSettings
 * returns MusicId from the first row whose type matches.
 */
using System;
using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [Serializable]
    public sealed class MinigameMusicSettingsItem
    {
        [SerializeField]
        private MinigameTypes _minigameType;

        /// <summary>
        /// The stored identifier is exposed read-only through MusicId; the attribute arguments ask
        /// for centered, bold text.
        /// </summary>
        [CustomTextField(TextAnchor.MiddleCenter, FontStyle.Bold)]
        [SerializeField]
        private String _musicID;

        #region Свойства

        /// <summary>
        /// Тип минигрупы
        /// </summary>
        public MinigameTypes MinigameType => _minigameType;

        /// <summary>
        /// Идентификатор музыки
        /// </summary>
        public String MusicId => _musicID;

        #endregion
    }
}
