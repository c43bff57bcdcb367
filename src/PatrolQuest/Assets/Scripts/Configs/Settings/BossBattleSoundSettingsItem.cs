using System;
using System.Linq;
using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    /// <summary>
    /// Настрйоки звуков битвы с боссом
    /// </summary>
    [Serializable]
    public sealed class BossBattleSoundSettingsItem
    {
        #region Вспомогательные поля
        /// <summary>
        /// Matched exactly against the boss ID passed to SoundSettings.
        /// </summary>
        [SerializeField]
        private String _bossID;
        /// <summary>
        /// Holds one row per minigame type, each with a start and an end phrase.
        /// </summary>
        [SerializeField]
        private ListWrapper _mingameSoundSettings;
        #endregion

        #region Свойства

        #region Индексаторы

        /// <summary>
        /// Идентификатор босса
        /// </summary>
        public String BossID => _bossID;

        /// <summary>
        /// Получение структуры идентификаторов для звуков начала и конца битвы с боссом
        /// </summary>
        /// <param name="minigameType">Тип минигруппы</param>
        /// <returns>Структура с реплики для боссовской битвы</returns>
        public SoundSettingsItem this[MinigameTypes minigameType] => _mingameSoundSettings.First(
            item => item.MinigameType == minigameType);

        #endregion

        #endregion

        /// <summary>
        /// A concrete wrapper subclass for the nested item type, so the list serializes.
        /// </summary>
        [Serializable]
        private class ListWrapper : AbstractListWrapper<SoundSettingsItem>
        {}

        /// <summary>
        /// Nested type, so it does not clash with the top-level SoundSettingsItem. Callers refer to
        /// it as BossBattleSoundSettingsItem.SoundSettingsItem.
        /// </summary>
        [Serializable]
        public class SoundSettingsItem
        {
            /// <summary>
            /// Тип минигрупы
            /// </summary>
            [SerializeField]
            private MinigameTypes _minigameType;

            /// <summary>
            /// Фраза, говорящая на начало миниигруппы
            /// </summary>
            [SerializeField]
            private String _startPhraseID;

            /// <summary>
            /// Фраза, говорящая на конец миниигруппы
            /// </summary>
            [SerializeField]
            private String _endPhraseID;

            #region Свойства

            /// <summary>
            /// Тип минигрупы
            /// </summary>
            public MinigameTypes MinigameType => _minigameType;

            /// <summary>
            /// Фраза, говорящая на начало миниигруппы
            /// </summary>
            public String StartPhraseID => _startPhraseID;

            /// <summary>
            /// Фраза, говорящая на конец миниигруппы
            /// </summary>
            public String EndPhraseID => _endPhraseID;

            #endregion
        }
    }
}
