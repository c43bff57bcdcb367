/*
 * Resolves a music identifier for a track type string from a serialized list of
 * TrackCollectionSettingsItem rows. When the list has no such track, it returns a generated name.
 */
using System;
using System.Linq;

using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [Serializable]
    public sealed class TrackCollectionSettings
    {
        #region Вспомогательные поля
        [SerializeField]
        private ListWrapper _trackMusicSettings;
        #endregion

        #region Свойства
        #region Индексаторы

        /// <summary>
        /// Получение идентификатора музыки для типа трека
        /// </summary>
        /// <param name="trackType"></param>
        /// <returns></returns>
        public String this[String trackType]
        {
            get
            {
                TrackCollectionSettingsItem setting = _trackMusicSettings.FirstOrDefault(item => item.TrackType == trackType);
                // An unlisted "Race" becomes "Race music". A null key gives " music", because
                // string concatenation treats null as empty.
                return setting == null ? trackType + " music" : setting.MusicID;
            }
        }

        #endregion

        #endregion

        [Serializable]
        private class ListWrapper : AbstractListWrapper<TrackCollectionSettingsItem>
        {}
    }
}
