/*
 * Drives one shop purchase button whose visuals live on a ShopItem component on the button's
 * parent. Init finds that ShopItem, refreshes the purchased or disabled state from player
 * progress, hides the mask, and stores the purchase IDs. UpdateState can run again later with
 * fresh progress. ToggleMask dims every button except the one being bought. The bit helpers test
 * whether a flag set lacks exactly one of this button's purchase flags.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop
{
    public partial class PurchaseButtonController : ButtonClickController
    {
        [Dependency]
        public IAPConfig IAPConfig { private get; set; }
        
        [ManagerDependency(typeof(ShopWindow))]
        public IControllerManager ShopWindow
        {
            set
            {
                BindTo(this, value);
            }
        }

        /// <summary>
        /// Reads the check mark's visibility, so it reflects what MarkPurchased last showed rather
        /// than the saved data.
        /// </summary>
        public bool IsPurchased => _shopItem.CheckMark.activeSelf;

        public string PurchaseID { get; protected set; }
        private string _savePurchaseID { get; set; }

        public PurchaseType PurchaseType;

        private ShopItem _shopItem;

	    public virtual void Init(string purchaseID, PlayerProgress currentProgress, string savePurchaseID = "")
	    {
            // The parent must carry a ShopItem. Without one, UpdateState logs and returns, and the
            // other methods here would throw when they use _shopItem.
            _shopItem = transform.parent.GetComponent<ShopItem>();
            UpdateState(currentProgress);
            ToggleMask();

            PurchaseID = purchaseID;
            // A null or empty save ID falls back to the purchase ID. For example, Init("x",
            // progress) stores "x" for both IDs.
            _savePurchaseID = string.IsNullOrEmpty(savePurchaseID) ? purchaseID : savePurchaseID;
	    }

        public virtual void UpdateState(PlayerProgress currentProgress)
        {
            if (_shopItem == null)
            {
                Debug.LogError($"[PurchaseButtonController::UpdateState] Failed to get ShopItem in parent. Button name: {PurchaseID}");
                return;
            }

            // A disabled item returns before MarkPurchased is called, so its check mark and lock
            // icon are left unchanged.
            var purchased = IsItemPurchased(currentProgress, out var disabled);
            if (disabled)
            {
                DisableButton();
                return;
            }

            _shopItem.MarkPurchased(purchased);
            // When offline, the price tag is hidden even if MarkPurchased has just shown it.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                _shopItem.HidePrice();
            }
        }

        /// <summary>
        /// With no ID, the mask is hidden. With an ID, the mask shows on every button except the
        /// one whose PurchaseID matches.
        /// </summary>
        public void ToggleMask(string purchaseID = null)
        {
            if (_shopItem.Mask == null) return;

            if (string.IsNullOrEmpty(purchaseID))
            {
                _shopItem.Mask.SetActive(false);
                return;
            }

            _shopItem.Mask.SetActive(PurchaseID != purchaseID);
        }

        public void DisableButton()
        {
            _shopItem.PriceTag.SetActive(false);
            gameObject.SetActive(false);
            if(_shopItem.DisabledImage != null)
                _shopItem.DisabledImage.SetActive(true);
        }

        public void SetPrice(string price)
        {
            _shopItem.SetPrice(price);
        }

        bool HasOnlyOnePurchaseLeft(PurchaseType combinedPurchaseType)
	    {
	    	// Keeps the bits of PurchaseType that are missing from the combined value. For
	    	// example, with PurchaseType 7 and combined 3, (3 & 7) ^ 7 = 4, which is one bit and
	    	// not 7, so the result is true. With combined 0 the result equals PurchaseType, so it
	    	// is false.
	    	var result = (combinedPurchaseType & PurchaseType) ^ PurchaseType;
	    	return result != PurchaseType && IsPowerOfTwo((int)result);
	    }

	    bool IsPowerOfTwo(int x)
	    {
	    	// x & (x - 1) clears the lowest set bit, so the result is zero only when a single bit
	    	// is set. For example, 4 & 3 = 0 gives true, while 6 & 5 = 4 gives false.
	    	return (x != 0) && ((x & (x - 1)) == 0);
	    }

        PurchaseType GetPurchaseType(string id)
        {
            return IAPConfig.GetPurchaseType(id);
        }
    }
}
