/*
 * Turns a purchase ID into the list of rewards to grant, using IAPConfig to map between IDs and
 * PurchaseType. A bundle of type All expands into the rewards of every other configured purchase,
 * and any other type is built on its own. A character purchase yields the character plus its
 * matching clothes pack, a clothes purchase yields only the pack, and an unknown type yields an
 * empty list after an error is logged.
 */
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Rewards
{
	public class PurchaseRewardFactory
	{
		private readonly IAPConfig _iapConfig;

		public PurchaseRewardFactory(IAPConfig config)
		{
			_iapConfig = config;
		}

		public List<IReward> GetReward(string purchaseID)
		{
			List<IReward> rewardsList = new List<IReward>();
			PurchaseType pType = _iapConfig.GetPurchaseType(purchaseID);
			
			//ALL PURCHASE BUNDLE!
			if(pType == PurchaseType.All)
			{
				foreach (var purchase in _iapConfig.IAPsData)
				{
					// Skipping All entries keeps the bundle from expanding into itself.
					if (purchase.PurchaseType == PurchaseType.All)
						continue;

					List<IReward> list = BuildReward(purchase.PurchaseType, _iapConfig.GetPurchaseID(purchase.PurchaseType));
					if (list.Count > 0)
						list.ForEach(rew => rewardsList.Add(rew));
				}
			}
			else
			{//simple purchase
				List<IReward> list = BuildReward(pType, purchaseID);
				if (list.Count > 0)
					list.ForEach(rew => rewardsList.Add(rew));
			}

			return rewardsList;
		}

		private List<IReward> BuildReward(PurchaseType purchaseType, string purchaseID)
		{
			var rewards = new List<IReward>();
			switch (purchaseType)
			{
				case PurchaseType.Varvara:
				{
					rewards.Add(new CharacterReward(purchaseType, purchaseID));
					rewards.Add(new SkinPackReward(GetClotherPurchaseId(PurchaseType.Varvara)));
				}
				break;
				case PurchaseType.Snejka:
				{
					rewards.Add(new CharacterReward(purchaseType, purchaseID));
					rewards.Add(new SkinPackReward(GetClotherPurchaseId(PurchaseType.Snejka)));
				}
				break;
				case PurchaseType.Clothes1:
				case PurchaseType.Clothes2:
				{
					rewards.Add(new SkinPackReward(purchaseID));
				}
				break;
				default:
					Debug.LogError("[PurchaseRewardFactory::BuildReward] Returning NULL reward for Type: " + purchaseType + " and ID: " + purchaseID);
					return rewards;
			}

			return rewards;
		}

		private string GetClotherPurchaseId(PurchaseType character)
		{
			// Varvara maps to Clothes1, and any other character, including Snejka, maps to
			// Clothes2.
			PurchaseType cloth = (character == PurchaseType.Varvara) ? PurchaseType.Clothes1 : PurchaseType.Clothes2;
			
			var config = _iapConfig.IAPsData.Where((conf => conf.PurchaseType == cloth)).FirstOrDefault();

			// The pack is identified by the Google Play ID of that clothes entry.
			return config.GooglePlayID;
		}
	}
}
