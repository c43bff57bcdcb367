/*
 * Grants a character bought through a purchase. The purchase type is mapped to a character, and if
 * the player does not already have that character, the purchase ID and character are added to
 * progress and saved.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Rewards
{
    public class CharacterReward : IReward
    {
        readonly string _purchaseID;
        readonly PurchaseType _purchaseType;

        /// <summary>
        /// Only these two purchase types map to characters; Award logs an error for any other type
        /// and grants nothing.
        /// </summary>
        readonly Dictionary<PurchaseType, CharacterTypes> _purchaseTypeCharacterPairs = new Dictionary<PurchaseType, CharacterTypes>
        {
            {PurchaseType.Snejka, CharacterTypes.Sneshka},
            {PurchaseType.Varvara, CharacterTypes.Varya}
        };

        public CharacterReward(PurchaseType purchasedType, string purchaseID)
        {
            _purchaseID   = purchaseID;
            _purchaseType = purchasedType;
        }

        public void Award(PersistentData saveData)
        {
            if (!_purchaseTypeCharacterPairs.TryGetValue(_purchaseType, out var characterType))
            {
                Debug.LogError("[CharacterReward::Award] PurchaseType " + _purchaseType + " was not found");
                return;
            }

            // If the character is already owned, this returns before recording the purchase or
            // saving, so repeating the award changes nothing.
            if (saveData.Progress.AvailableCharacters.Contains(characterType))
                return;

            saveData.Progress.Purchases.Add(_purchaseID);
            saveData.Progress.AvailableCharacters.Add(characterType);
            saveData.SaveProgress();
        }
    }
}
