using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop
{
    public partial class PurchaseButtonController
    {
        /// <summary>
        /// Owned when progress records this button's save ID or every bit of its purchase type is
        /// covered by recorded purchases (a bundle's items are recorded one by one). A bundle with
        /// only one item left to buy is disabled.
        /// </summary>
        private bool IsItemPurchased(PlayerProgress progress, out bool disabled)
        {
            PurchaseType owned = 0;
            foreach (string purchaseID in progress.Purchases)
            {
                owned |= GetPurchaseType(purchaseID);
            }

            disabled = HasOnlyOnePurchaseLeft(owned);
            return progress.Purchases.Contains(_savePurchaseID) || (owned & PurchaseType) == PurchaseType;
        }
    }
}
