/*
 * One selectable map area that binds itself to MapWindow, exposes its availability, pivot and
 * location ID, and gathers MapPointer components from the children of a pointer root when Init is
 * called. Selection is shown by moving the whole object hierarchy to another layer.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Locations;

using UnityDI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map {
    public class MapItem : BindableComponent, IController {
        #region Public Fields

        [ManagerDependency(typeof(MapWindow))]
        public IControllerManager MapWindow {
            set {
                BindTo<MapItem>(this, value);
            }
        }

        #endregion

        #region Serialized Fields

        /// <summary>
        /// Init reads only the direct children of this transform.
        /// </summary>
        [SerializeField]
        private Transform _pointersRoot;

        [SerializeField]
        private bool _isAvailable;

        [SerializeField]
        private Transform _pivot;
        [SerializeField]
        [Location(true)]
        private string _locationID;

        #endregion

        #region Public Fields

        /// <summary>
        /// Null until Init runs; each Init call replaces it with a new list.
        /// </summary>
        public List<MapPointer> MapPointers { get; private set; }

        public bool IsAvailable {
            get {
                return _isAvailable;
            }
        }

        public Vector3 PivotForward {
            get {
                return _pivot.forward;
            }
        }

        public Transform PivotTransform {
            get {
                return _pivot;
            }
        }

        public string LocationID {
            get {
                return _locationID;
            }
        }

        #endregion

        #region IController implementation

        public void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController : IController {
        }

        #endregion

        /// <summary>
        /// Children without a MapPointer are logged and skipped, so the list can be shorter than
        /// the child count.
        /// </summary>
        public void Init() {
            MapPointers = new List<MapPointer>();

            for(var i = 0; i < _pointersRoot.childCount; i++) {
                var pointerController = _pointersRoot.GetChild(i).GetComponent<MapPointer>();
                if(pointerController == null) {
                    Debug.LogError("[MapItem::Awake] Map pointer was not found in root transform: " + _pointersRoot);
                    continue;
                }
                MapPointers.Add(pointerController);
            }
        }

        public void SetSelection(bool isSelected) {
            // Layer 11 when selected, layer 0 otherwise, applied to this object and all its
            // descendants.
            SetLayerRecursively(gameObject, isSelected ? 11 : 0);
        }

        /// <summary>
        /// Recurses through every child, so nested objects change layer as well.
        /// </summary>
        private void SetLayerRecursively(GameObject obj, int newLayer) {
            obj.layer = newLayer;

            foreach (Transform _child in obj.transform)
            {
                SetLayerRecursively(_child.gameObject, newLayer);
            }
        }
    }
}
