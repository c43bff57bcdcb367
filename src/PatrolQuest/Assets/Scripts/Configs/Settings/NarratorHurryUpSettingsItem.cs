/*
 * One serialized row binding a task type to a narrator voice identifier.
 * NarratorHurryUpSoundSettings returns VoiceID from the first row whose TaskType equals the
 * requested one. Both values are set in the inspector and exposed read-only.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [Serializable]
    public sealed class NarratorHurryUpSettingsItem
    {
        /// <summary>
        /// Тип задания
        /// </summary>
        [SerializeField]
        private TaskType _taskType;

        /// <summary>
        /// Идентификатор звука
        /// </summary>
        [SerializeField]
        [CustomTextField(TextAnchor.MiddleCenter, FontStyle.Bold)]
        private String _voiceID;

        #region Свойства

        /// <summary>
        /// Тип задания
        /// </summary>
        public TaskType TaskType => _taskType;

        /// <summary>
        /// Идентификатор звука
        /// </summary>
        public String VoiceID => _voiceID;

        #endregion

    }
}
