/*
 * Tracks which collectible items the player owns. It reads the catalogues of major items and
 * crystals from the global config and stores collected entries in the persistent progress data.
 * Adding an item checks it against both catalogues and saves progress for each new entry; marking
 * an item as shown also saves. The cat state is an index into fixed item-count thresholds.
 */
using System;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CollectionManagement {
    public class CollectionManager {
        /// <summary>
        /// Ascending thresholds for GetCatState; the state is the index of the highest threshold
        /// not above the item count.
        /// </summary>
        private static readonly int[] _collectionFillRateSteps = { 0, 6, 18, 24 };
        private PersistentData _persistentData;
        private System.Collections.Generic.List<CollectionItemInfo> _majorCollectionItemInfos;
        private System.Collections.Generic.List<CollectionItemInfo> _crystalCollectionItemInfos;

        public string PlaySound;

        public CollectionManager(GlobalConfig globalConfig, PersistentData persistentData) {
            _majorCollectionItemInfos = globalConfig.CollectionSettings.MajorCollectionItems;
            _crystalCollectionItemInfos = globalConfig.CollectionSettings.CrystalCollectionItems;
            _persistentData = persistentData;
        }

        public bool IsNewRankReached {
            get {
                int newRankItemsCount = 0;
                // Counts collected major items whose IsNewRankChecked flag is false; crystals are
                // not counted. Three or more such items means a new rank is reached.
                _persistentData.Progress.CollectedItems.ForEach(x => newRankItemsCount += x.IsNewRankChecked ? 0 : 1);
                return newRankItemsCount >= 3;
            }
        }

        public System.Collections.Generic.List<string> GetAllItems() {
            return _majorCollectionItemInfos.Select(item => item.ID).ToList();
        }

        public System.Collections.Generic.List<CollectionItem> GetCollectedItems() {
            return _persistentData.Progress.CollectedItems;
        }

        public System.Collections.Generic.List<CollectionItem> GetCollectedCrystals() {
            return _persistentData.Progress.CollectedCrystals;
        }

        public bool HasItem(string itemID) {
            return GetCollectedItems().Find(x => x.ID == itemID) != null;
        }

        public void AddItemToCollection(string itemID) {
            // The same ID is tried against both catalogues, so an ID listed in both is added to
            // both lists, and an ID in neither is ignored.
            AddItemToCollectionIfMatches(itemID, _majorCollectionItemInfos, _persistentData.Progress.CollectedItems);
            AddItemToCollectionIfMatches(itemID, _crystalCollectionItemInfos, _persistentData.Progress.CollectedCrystals);
        }

        public System.Collections.Generic.List<CollectionItem> GetUnshownItems() {
            return GetCollectedItems().Where(item => item.UnshownOnCollectionWindow).ToList();
        }

        public void MarkAsShown(CollectionItem item) {
            item.MarkAsShown();
            _persistentData.SaveProgress();
        }

        public int GetCatState() {
            int steps = GetCollectedItems().Count;
            return GetCatState(steps);
        }

        public bool IsMajorCollectionItem(string itemID) {
            return _majorCollectionItemInfos.Exists(item => item.ID == itemID);
        }

        public static int GetCatState(int itemsAmount) {
            // Example: 20 items gives last threshold 18, index 2; 5 items gives threshold 0, index
            // 0. A negative count matches no threshold, so Last throws.
            int step = _collectionFillRateSteps.Last(stepAmount => stepAmount <= itemsAmount);
            return Array.IndexOf(_collectionFillRateSteps, step);
        }

        private void AddItemToCollectionIfMatches(string itemID, System.Collections.Generic.List<CollectionItemInfo> itemInfos, System.Collections.Generic.List<CollectionItem> items) {
            bool matches = itemInfos.Any(itemInfo => itemInfo.ID == itemID);
            // Duplicates are skipped, so collecting the same ID twice neither adds an entry nor
            // saves again.
            bool isNotCollected = !items.Any(item => item.ID == itemID);
            if (matches && isNotCollected) {
                items.Add(new CollectionItem(itemID));
                _persistentData.SaveProgress();
            }
        }
    }
}
