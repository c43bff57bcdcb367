/*
 * Holds the serialized data for one item view in the game collection window: its collection item
 * ID, limited by the attribute to the listed item types, and an optional sound ID. Binding to
 * GameCollectionWindow hands it to that window's initializer, which indexes it by ID. An empty
 * sound ID means ShowItem plays nothing.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection.Game
{
    public class GameCollectionWindowItem : AbstractCollectionWindowItem
    {
        [ManagerDependency(typeof(GameCollectionWindow))]
        public IControllerManager CollectionWindow
        {
            set { BindTo(this, value); }
        }

        [SerializeField, CollectionItem(CollectionItemType.Major | CollectionItemType.Minor | CollectionItemType.Crystal | CollectionItemType.Target, true)]
        private string _id;

        public override string ID
        {
            get { return _id; }
        }

        [SerializeField]
        private string _soundId;

        public override string SoundID
        {
            get { return _soundId; }
        }
    }
}
