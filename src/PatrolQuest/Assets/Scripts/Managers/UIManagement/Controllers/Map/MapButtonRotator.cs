/*
 * A button click controller on the map that binds itself to MapWindow and carries a swipe
 * direction.
 */
using UniRx;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map {
    using global::UnityDI;

    using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;

    public class MapButtonRotator : ButtonClickController {
        #region Public Fields

        [ManagerDependency(typeof(MapWindow))]
        public IControllerManager MapWindow {
            set {
                BindTo<MapButtonRotator>(this, value);
            }
        }

        /// <summary>
        /// Public, so it is serialized and set per button; this class only stores it.
        /// </summary>
        public SwipePanelController.SwipeDirection Direction;

        #endregion
    }
}
