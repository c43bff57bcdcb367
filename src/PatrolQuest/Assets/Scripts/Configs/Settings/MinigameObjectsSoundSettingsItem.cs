/*
 * Serialized row pairing an object name string with a sound identifier.
 * MinigameObjectsSoundSettings matches its key against MinigameObject and returns SoundID.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [Serializable]
    public sealed class MinigameObjectsSoundSettingsItem
    {
        #region Вспомогательные поля
        [SerializeField]
        private String _minigameObject;
        [SerializeField]
        private String _soundID;
        #endregion

        #region Свойства

        /// <summary>
        /// Имя объекта минигруппы
        /// </summary>
        public String MinigameObject => _minigameObject;

        /// <summary>
        /// Идентификатор звука
        /// </summary>
        public String SoundID => _soundID;

        #endregion

    }
}
