using System;
using System.Linq;

using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    /// <summary>
    /// Настройки звука
    /// </summary>
    [Serializable]
    public sealed class SoundSettings
    {
        #region Вспомогательные поля
        /// <summary>
        /// Voice lines per minigame; a separate list holds the boss battle lines.
        /// </summary>
        [SerializeField]
        private ListWrapper _minigamesSoundSettings;
        /// <summary>
        /// Boss lines, grouped first by boss ID and then by minigame type.
        /// </summary>
        [SerializeField]
        private BossItemsListWrapper _bossBattleSoundSettings;
        #endregion

        #region Свойства

        #region Индексаторы
        
        /// <summary>
        /// Получение идентификатора звука для типа минигруппы
        /// </summary>
        /// <param name="minigameType"></param>
        /// <returns></returns>
        public String this[MinigameTypes minigameType] =>
            _minigamesSoundSettings.First(item => item.MinigameType == minigameType).VoiceID;

        /// <summary>
        /// Получение структуры идентификаторов для звуков начала и конца битвы с боссом
        /// </summary>
        /// <param name="minigameType">Тип минигруппы</param>
        /// <param name="bossID">Тип босса</param>
        /// <returns>Структура с реплики для боссовской битвы</returns>
        public BossBattleSoundSettingsItem.SoundSettingsItem this[MinigameTypes minigameType, String bossID]
        {
            get
            {
                // An unknown boss ID returns null. A known boss without a row for the minigame
                // type still throws inside the item's indexer.
                BossBattleSoundSettingsItem bossBattleSoundSettingsItem =
                    _bossBattleSoundSettings.FirstOrDefault(item => item.BossID == bossID);
                return bossBattleSoundSettingsItem == null ? null : bossBattleSoundSettingsItem[minigameType];
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Concrete wrapper subclasses, so both lists serialize.
        /// </summary>
        [Serializable]
        private class ListWrapper : AbstractListWrapper<SoundSettingsItem>
        {}

        [Serializable]
        private class BossItemsListWrapper : AbstractListWrapper<BossBattleSoundSettingsItem>
        {}
    }
}
