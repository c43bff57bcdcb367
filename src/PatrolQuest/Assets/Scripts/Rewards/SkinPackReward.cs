/*
 * Unlocks a skin pack by scanning, for every character type, the materials under Resources at
 * Characters/Skins/<type> and keeping those whose name contains the pack ID. The matching material
 * names are appended to the player's SkinsData, the purchase ID is recorded unless it contains
 * "clothes_03", and progress is saved.
 */
using CharacterManagement = DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Rewards
{
	public class SkinPackReward : IReward
	{
		private readonly string _purchaseID;
		private readonly string _skinPackID;

		public SkinPackReward(string purchaseID)
		{
			_purchaseID = purchaseID;
			// The pack ID is the text after the last dot: for an ID like com.game.clothes_01 it is
			// clothes_01, and an ID without dots is used whole.
			_skinPackID = purchaseID.Split(new char[] { '.' }).Last();
		}

		public void Award(PersistentData saveData)
		{
			//Loading Skins
			var tp = typeof(CharacterManagement.CharacterTypes);
			Array list = Enum.GetValues(tp);

			foreach (var item in list)
			{
				CharacterManagement.CharacterTypes characterType = (CharacterManagement.CharacterTypes)(int)item;

				List<Material> loadedMaterials = new List<Material>(Resources.LoadAll<Material>(string.Format("Characters/Skins/{0}", characterType)));
				if (loadedMaterials.Count == 0)
					continue;
				
				//SkinPack checker
				for (int i = 0; i < loadedMaterials.Count; i++)
				{
					if (loadedMaterials[i].name.Contains(_skinPackID))
						continue;
					
					loadedMaterials.RemoveAt(i);
					// Stepping back after RemoveAt keeps the next material, which has shifted into
					// index i, from being skipped.
					--i;
				}

				AddCharacterMaterials(saveData.Progress, characterType, loadedMaterials);
			}

			if (!_purchaseID.Contains("clothes_03"))
				saveData.Progress.Purchases.Add(_purchaseID);

			saveData.SaveProgress();
		}

		private void AddCharacterMaterials(PlayerProgress playerProgress, CharacterManagement.CharacterTypes characterType, List<Material> unlockedMaterials)
		{
			List<string> materilaList = new List<string>();

			//Add loaded materials to current list of data with same character type
			foreach (var material in unlockedMaterials)
				materilaList.Add(material.name);

			if (playerProgress.SkinsData.ContainsKey(characterType))
			{
				foreach (var mName in materilaList)
					playerProgress.SkinsData[characterType].Add(mName);
			}
			else
				playerProgress.SkinsData.Add(characterType, materilaList);
		}
	}
}
