/*
 * Maps purchase types to store product IDs and product types for in-app purchases, and builds the
 * product list handed to the store. Each lookup scans IAPsData linearly and takes the first
 * matching entry. On a missing entry, GetPurchaseID falls back to "ERROR" and GetProductType to
 * NonConsumable, while GetPurchaseType throws. GetProductInfos walks every PurchaseType value and
 * calls both lookups for each.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using DRARITEC.IAP;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs
{
    [CreateAssetMenu(fileName = "IAPConfig.asset", menuName = "DRARITEC/PatrolQuest/IAPConfig")]
    public sealed class IAPConfig : ScriptableObject
    {
        [CustomHeader("IAPsData", "Enter IDs by purchase type")]
        public List<IAPConfigItem> IAPsData;

        /// <summary>
        /// Returns GooglePlayID; AppStoreID is not read here.
        /// </summary>
        public string GetPurchaseID(PurchaseType type)
        {
            IAPConfigItem item = IAPsData.Find(x => x.PurchaseType == type);
            if (item == null)
            {
                Debug.Log("[IAPConfig::GetPurchaseID] Config item with type " + type + " was not found");
                return "ERROR";
            }

            return item.GooglePlayID;
        }

        public ProductType GetProductType(PurchaseType type)
        {
            IAPConfigItem item = IAPsData.Find(x => x.PurchaseType == type);
            if (item == null)
            {
                Debug.Log("[IAPConfig::GetPurchaseID] Config item with type " + type + " was not found");
                return ProductType.NonConsumable;
            }

            return item.ProductType;
        }

        /// <summary>
        /// Matching uses IsPurchaseIDMatch, a substring test, so the first entry whose ID occurs
        /// anywhere in purchaseID wins; an unknown ID is logged and then raises SystemException.
        /// </summary>
        public PurchaseType GetPurchaseType(string purchaseID)
        {
            IAPConfigItem item = IAPsData.Find(x => x.IsPurchaseIDMatch(purchaseID));
            if (item != null)
            {
                return item.PurchaseType;
            }

            Debug.Log("[IAPConfig::GetPurchaseType] Config item with ID " + purchaseID + " was not found");
            throw new SystemException("[IAPConfig::GetPurchaseType] Config item with ID " + purchaseID + " was not found");
        }

        public ProductInfo[] GetProductInfos()
        {
            List<PurchaseType> values = Enum.GetValues(typeof(PurchaseType)).Cast<PurchaseType>().ToList();
            List<ProductInfo> productInfos = new List<ProductInfo>();

            foreach (PurchaseType item in values)
            {
                ProductType productType = GetProductType(item);
                string purchaseID = GetPurchaseID(item);

                // For PurchaseType.All, one product is emitted per number from 2 up to the enum
                // count minus 1, appended to the base ID. With five enum values, the IDs are
                // base+"2", base+"3" and base+"4", and All gets no entry without a suffix.
                if (item == PurchaseType.All)
                {
                    for (int i = 2; i <= values.Count - 1; ++i)
                    {
                        productInfos.Add(new ProductInfo(purchaseID + i, productType));
                    }

                    continue;
                }

                productInfos.Add(new ProductInfo(purchaseID, productType));
            }

            return productInfos.ToArray();
        }
    }

    [System.Serializable]
    public class IAPConfigItem
    {
        public string AppStoreID;
        public string GooglePlayID;
        public ProductType ProductType;
        public PurchaseType PurchaseType;

        /// <summary>
        /// Contains makes this a substring test, so an ID that is only part of a longer purchaseID
        /// still counts as a match.
        /// </summary>
        public bool IsPurchaseIDMatch(string purchaseID)
        {
            return purchaseID.Contains(this.AppStoreID) || purchaseID.Contains(this.GooglePlayID);
        }
    }
}
