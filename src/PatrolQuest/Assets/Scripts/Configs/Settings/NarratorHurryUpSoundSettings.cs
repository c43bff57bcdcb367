/*
 * Selects a narrator voice identifier by task type from a serialized list of
 * NarratorHurryUpSettingsItem rows. The lookup uses Enumerable.First, so every task type that is
 * requested needs a row: a missing row throws InvalidOperationException, and among duplicates the
 * earliest row wins.
 */
using System;
using System.Linq;

using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [Serializable]
    public sealed class NarratorHurryUpSoundSettings
    {
        #region Вспомогательные поля

        /// <summary>
        /// Настройки звуков для нарратора
        /// </summary>
        [SerializeField]
        private ListWrapper _narratorSoundSettings;

        #endregion

        #region Свойства

        #region Индексаторы

        /// <summary>
        /// Получить идентификатор звука для нарратора
        /// </summary>
        /// <param name="taskType">Тип задания</param>
        /// <returns>Идентификатор звука</returns>
        public String this[TaskType taskType] =>
            _narratorSoundSettings.First(item => item.TaskType == taskType).VoiceID;

        #endregion

        #endregion

        /// <summary>
        /// Private subclass that closes the generic list wrapper over the row type, so the field
        /// above has a concrete, non-generic type.
        /// </summary>
        [Serializable]
        private class ListWrapper : AbstractListWrapper<NarratorHurryUpSettingsItem>
        {}
    }
}
