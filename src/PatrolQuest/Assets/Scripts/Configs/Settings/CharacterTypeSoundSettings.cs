/*
 * Looks up a voice identifier for a character type in an inspector-edited list of
 * CharacterTypeSoundSettingsItem rows held by a serializable list wrapper. The requested type is
 * compared with each row's type after the FairyToDefault and after the DefaultToFairy conversion,
 * and a match on either counts.
 */
using System;
using System.Linq;

using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [Serializable]
    public sealed class CharacterTypeSoundSettings
    {
        #region Вспомогательные поля

        [SerializeField]
        private ListWrapper _characterTypeSoundSettings;
        #endregion

        #region Свойства

        #region Индексаторы

        /// <summary>
        /// Получение идентификатора звука по типу персонажа
        /// </summary>
        /// <param name="characterType"></param>
        /// <returns></returns>
        public String this[CharacterTypes characterType]
        {
            get
            {
                // First returns the earliest row in list order that matches either conversion, and
                // throws InvalidOperationException when no row matches.
                return _characterTypeSoundSettings.First(item => item.CharacterType.FairyToDefault() == characterType ||
                                                                 item.CharacterType.DefaultToFairy() == characterType).VoiceID;
            }
        }

        #endregion

        #endregion

        [Serializable]
        private class ListWrapper : AbstractListWrapper<CharacterTypeSoundSettingsItem>
        {}
    }
}
