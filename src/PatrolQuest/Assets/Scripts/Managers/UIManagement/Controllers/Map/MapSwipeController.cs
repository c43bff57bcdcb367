/*
 * Swipe panel controller for the map that adds only a binding to MapWindow; swipe behaviour comes
 * from SwipePanelController.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using UnityDI;

using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map {
    public class MapSwipeController : SwipePanelController {
        #region Public Fields

        [ManagerDependency(typeof(MapWindow))]
        public IControllerManager MapWindow {
            set {
                BindTo<MapSwipeController>(this, value);
            }
        }

        #endregion
    }
}
