/*
 * A collection panel entry on an Image, exposing its serialized crystal ID and sound ID, and
 * binding itself to its parent CollectionPanelController, which shows or animates it by that ID.
 */
using UnityEngine;
using UnityEngine.UI;

using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Locations;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection;

using UnityDI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map {
    [RequireComponent(typeof(Image))]
    public class CollectionPanelItem : AbstractCollectionWindowItem {
        #region Public Fields

        [ParentDependency(typeof(CollectionPanelController))]
        public IControllerManager CollectionPanelController {
            set {
                BindTo<CollectionPanelItem>(this, value);
            }
        }

        #endregion

        #region Serialized Fields

        /// <summary>
        /// Marked as a crystal collection item; CollectionPanelController matches this value
        /// against the IDs of collected crystals.
        /// </summary>
        [SerializeField]
        [CollectionItem(CollectionItemType.Crystal, true)]
        private string _id;

        #endregion

        [SerializeField]
        private string _soundId;

        #region Public Properties

        public override string ID {
            get {
                return _id;
            }
        }

        public override string SoundID {
            get {
                return _soundId;
            }
        }
        #endregion
    }
}
