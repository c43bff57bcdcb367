/*
 * Purchase button whose store ID is the given ID with a numeric suffix, while progress is still
 * saved under the plain ID.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop
{
    internal class DependentPurchaseButtonController : PurchaseButtonController
    {
        public override void Init(string purchaseID, PlayerProgress currentProgress, string savePurchaseID = "")
        {
            var items = (PurchaseType[])Enum.GetValues(typeof(PurchaseType));
            // The suffix is the number of PurchaseType values minus one: with three values, "pack"
            // becomes "pack2". Any savePurchaseID passed in is ignored.
            base.Init(purchaseID + (items.Length - 1), currentProgress, purchaseID);
        }
    }
}
