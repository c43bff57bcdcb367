/*
 * One serialized row that binds a character type to a voice identifier. CharacterTypeSoundSettings
 * searches a list of these rows and returns VoiceID from the first row that matches.
 */
using System;

using UnityEngine;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [Serializable]
    public sealed class CharacterTypeSoundSettingsItem
    {
        [SerializeField]
        private CharacterTypes _characterType;
        /// <summary>
        /// TextAnchor.MiddleCenter and FontStyle.Bold are passed to CustomTextField. Like any
        /// attribute, it only annotates the field and does not change the serialized value.
        /// </summary>
        [CustomTextField(TextAnchor.MiddleCenter, FontStyle.Bold)]
        [SerializeField]
        private String _voiceID;

        #region Свойства
        /// <summary>
        /// Тип персонажа
        /// </summary>
        public CharacterTypes CharacterType => _characterType;

        /// <summary>
        /// Идентификатор звука
        /// </summary>
        public String VoiceID => _voiceID;

        #endregion
    }
}
