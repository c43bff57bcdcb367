/*
 * Serializable pair that maps a boss type string to the identifier of the phrase played on a win
 * against that boss. SoundID exposes the stored _winSound field, and both values are read-only
 * outside serialization.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [Serializable]
    public sealed class BossWinSoundSettingsItem
    {
        #region Вспомогательные поля
        [SerializeField]
        private String _bossType;
        [SerializeField]
        private String _winSound;
        #endregion

        #region Свойства

        /// <summary>
        /// Тип босса
        /// </summary>
        public String BossType => _bossType;

        /// <summary>
        /// Название фразы для победы
        /// </summary>
        public String SoundID => _winSound;

        #endregion
    }
}
