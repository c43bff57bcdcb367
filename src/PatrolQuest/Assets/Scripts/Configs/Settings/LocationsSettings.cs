/*
 * Holds per-location scrolling configuration as serializable lists that the inspector edits. Each
 * location owns a list of layer entries with speed, direction, camera-linking and looping values.
 * Lookups by location or layer identifier do a linear search and return null when nothing matches.
 * AddSettings and AddLayerSettings add an entry only when its identifier is absent, so repeated
 * calls create at most one entry per identifier added through them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    [Serializable]
    public class LocationsSettings
    {
        /// <summary>
        /// Список настроек скольжения локаций
        /// </summary>
        [Header("Список локаций")]
        [SerializeField]
        private List<LocationSettings> _locationsSettings = new List<LocationSettings>();

        /// <summary>
        /// Доступ к настройкам локаций
        /// </summary>
        /// <param name="locationID">Идентификатор локации</param>
        /// <returns>Настройки локации</returns>
        public LocationSettings this [String locationID] => 
            _locationsSettings.Where(settings => settings.LocationID == locationID).FirstOrDefault();

        /// <summary>
        /// Returns the existing entry for locationID, or creates and appends a new one with an
        /// empty layer list. The returned object is the same instance stored in the list, so
        /// changes a caller makes to it go into these settings.
        /// </summary>
        public LocationSettings AddSettings(String locationID)
        {
            // The indexer takes the first match, so if the list holds duplicate IDs the earliest
            // one wins.
            LocationSettings settings = this[locationID];

            if (settings == null)
            {
                settings = new LocationSettings(locationID);
                _locationsSettings.Add(settings);
            }

            return settings;
        }
    }

    /// <summary>
    /// A location entry. Its constructor sets only the ID; the layer list starts empty through the
    /// field initializer.
    /// </summary>
    [Serializable]
    public class LocationSettings
    {
        /// <summary>
        /// ID локации
        /// </summary>
        [Tooltip("Пока что используется просто название локации")]
        [Header("Идентификатор локации")]
        [SerializeField]
        private String _locationID;

        /// <summary>
        /// Настройки скольжения слоев локации
        /// </summary>
        [Header("Список настроек слоев")]
        [SerializeField]
        private List<ScrollingScriptSettings> _scrollingScriptsSettings = new List<ScrollingScriptSettings>();

        public LocationSettings (String locationID)
        {
            _locationID = locationID;
        }

        /// <summary>
        /// ID локации
        /// </summary>
        public String LocationID => _locationID;

        /// <summary>
        /// Доступ к настройкам слоев локации
        /// </summary>
        /// <param name="layerID">Идентификатор слоя</param>
        /// <returns>Настройки скольжения слоя</returns>
        public ScrollingScriptSettings this[String layerID]
        {
            get
            {
                // Linear search that returns null for an unknown layer. A null layerID matches
                // only entries whose ID is also null.
                return _scrollingScriptsSettings.Where(
                    settings => settings.LayerID == layerID).FirstOrDefault();
            }
        }

        /// <summary>
        /// Unlike AddSettings, this returns nothing. A caller that needs the entry must fetch it
        /// through the indexer afterwards.
        /// </summary>
        public void AddLayerSettings(String layerID)
        {
            ScrollingScriptSettings layerSettings = this[layerID];

            if (layerSettings == null)
            {
                // A new layer entry starts with zero speed and direction, and with both flags
                // false, until it is edited.
                _scrollingScriptsSettings.Add(new ScrollingScriptSettings(layerID));
            }
        }
    }

    /// <summary>
    /// Scrolling parameters of one layer. Every field except the ID can be set only by
    /// serialization, since the class has no setters and no constructor arguments for them.
    /// </summary>
    [Serializable]
    public sealed class ScrollingScriptSettings
    {
        [Header("Идентификатор слоя")]
        [SerializeField]
        private String _layerID;

        [Header("Скорость перемещения объектов слоя")]
        [SerializeField]
        private Vector2 _speed;

        [Header("Направление перемещения объектов слоя")]
        [SerializeField]
        private Vector2 _direction;
        
        [Header("Синхронизация положения слоя с положением камеры")]
        [SerializeField]
        private Boolean _isLinkedToCamera;

        [Header("Зациклить объекты слоя")]
        [SerializeField]
        private Boolean _isLooping;

        /// <summary>
        /// The argument is stored as the layer ID that the LocationSettings indexer compares
        /// against.
        /// </summary>
        public ScrollingScriptSettings(String speedLayerID)
        {
            _layerID = speedLayerID;
        }

        /// <summary>
        /// Идентификатор слоя
        /// </summary>
        public String LayerID => _layerID;

        /// <summary>
        /// Скорость перемещения объектов слоя
        /// </summary>
        public Vector2 Speed => _speed;

        /// <summary>
        /// Направление перемещений объектов слоя
        /// </summary>
        public Vector2 Direction => _direction;

        /// <summary>
        /// Синхронизация положения слоя с положением камеры
        /// </summary>
        public Boolean IsLinkedToCamera => _isLinkedToCamera;

        /// <summary>
        /// Зациклить объекты слоя
        /// </summary>
        public Boolean IsLooping => _isLooping;
    }
}
