/*
 * Holds the visual parts of one shop entry. MarkPurchased shows the check mark and hides the price
 * tag and lock icon, or the reverse. If any of those three is missing, it logs the missing names
 * and changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop
{
    public class ShopItem : MonoBehaviour
    {
	    public Text PriceLabel;
	    public GameObject PriceTag;
	    public GameObject CheckMark;
        public GameObject Mask;
        public GameObject LockIcon;
        public GameObject DisabledImage;
        
        public void MarkPurchased(bool isMarkActive)
        {
            if (CheckMark == null || PriceTag == null || LockIcon == null)
            {
                Debug.LogError($"[ShopItem::MarkPurchased] Couldn't find {(PriceTag == null ? "PriceTag" : string.Empty)}; " +
                               $"{(CheckMark == null ? "CheckMark" : string.Empty)}; " +
                               $"{(LockIcon == null ? "LockIcon" : string.Empty)}; " +
                               $" for item {name}");
                return;
            }

            CheckMark.SetActive(isMarkActive);

            if(PriceTag != null)
                PriceTag.SetActive(!isMarkActive);

            if (LockIcon != null)
                LockIcon.SetActive(!isMarkActive);
        }

        /// <summary>
        /// PriceTag is used without a null check here.
        /// </summary>
        public void HidePrice()
        {
            PriceTag.SetActive(false);
        }

        public void SetPrice(string price)
        {
            PriceLabel.text = price;
        }
    }
}
