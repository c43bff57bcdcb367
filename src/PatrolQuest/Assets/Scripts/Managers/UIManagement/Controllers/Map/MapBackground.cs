/*
 * Map background component that binds itself to MapWindow and exposes the location ID serialized
 * on it.
 */
using System;

using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Locations;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;

using UnityDI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map {
    public class MapBackground : BindableComponent, IController {
        #region Public Fields

        [ManagerDependency(typeof(MapWindow))]
        public IControllerManager MapWindow {
            set {
                BindTo<MapBackground>(this, value);
            }
        }

        #endregion

        #region Serialized Fields

        /// <summary>
        /// The Location attribute marks this string as a location identifier for the serialized
        /// field.
        /// </summary>
        [SerializeField]
        [Location(true)]
        private string _locationID;

        #endregion

        #region Public Fields

        public string LocationID {
            get {
                return _locationID;
            }
        }

        #endregion

        /// <summary>
        /// The body is empty, so handlers passed here are never invoked for this component.
        /// </summary>
        public void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController: IController {
        }
    }
}
