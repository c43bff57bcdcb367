using System;
using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    /// <summary>
    /// Настрйоки звука
    /// </summary>
    [Serializable]
    public sealed class SoundSettingsItem
    {
        #region Вспомогательные поля
        /// <summary>
        /// One row of the minigame voice table. It is a different type from the nested
        /// SoundSettingsItem in BossBattleSoundSettingsItem.
        /// </summary>
        [SerializeField]
        private MinigameTypes _minigameType;

        /// <summary>
        /// Фраза, говорящая на начало миниигруппы
        /// </summary>
        [SerializeField]
        [CustomTextField(TextAnchor.MiddleCenter, FontStyle.Bold)]
        private String _voiceID;
        #endregion

        #region Свойства

        /// <summary>
        /// Тип минигрупы
        /// </summary>
        public MinigameTypes MinigameType => _minigameType;

        /// <summary>
        /// Идентификатор голоса
        /// </summary>
        public String VoiceID => _voiceID;

        #endregion
    }
}
