/*
 * Tints every CustomSpriteRenderer under this window, inactive ones included, with the colour set
 * in the Inspector for the current location, falling back to white when no entry matches. The
 * location comes from the injected LocationManager, whose string ID is parsed into LocationTypes
 * once in Start.
 */
using System;
using System.Linq;
using UnityDI;
using UnityEngine;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI
{
    [CanvasType(typeof(MainCameraCanvas))]
    [WindowType(SceneTypes.Game)]
    public class FadeWindow : AbstractControllerManager
    {
        [SerializeField] private FadeWindowItemsWrapper _items;

        #region Dependencies
        [Dependency] public LocationManager LocationManager { private get; set; }
        #endregion

        #region Start / Base events
        private void Start()
        {
            CustomSpriteRenderer[] renderers = GetComponentsInChildren<CustomSpriteRenderer>(true);
            Color color = GetColor(GetCurrentLocationID());
            Array.ForEach(renderers, rend => { rend.SetColor(color); });
        }
        #endregion

        #region Private methods
        private Color GetColor(LocationTypes locationID)
        {
            // With duplicate entries for a location, the first in the list is used.
            var item = _items.FirstOrDefault(i => { return i.LocationID == locationID; });
            return item != null ? item.Color : Color.white;
        }
        private LocationTypes GetCurrentLocationID()
        {
            // Enum.Parse here is case-sensitive and throws ArgumentException when the ID names no
            // LocationTypes member.
            return (LocationTypes)Enum.Parse(typeof(LocationTypes), LocationManager.CurrentLocationID);
        }
        #endregion

        #region Wrappers
        #region FadeWindowItems wrapper
        /// <summary>
        /// Serializable wrapper so the Inspector can edit the location-to-colour list.
        /// </summary>
        [Serializable]
        class FadeWindowItemsWrapper : AbstractListWrapper<FadeWindowItem> { }
        #endregion
        #region FadeWindowItem 
        [Serializable]
        class FadeWindowItem
        {
            #region Inspector fields
            [SerializeField] private LocationTypes _locationID;
            [SerializeField] private Color _color;
            #endregion

            #region Properties
            public LocationTypes LocationID { get { return _locationID; } }
            public Color Color { get { return _color; } }
            #endregion
        }
        #endregion
        #endregion
    }
}
