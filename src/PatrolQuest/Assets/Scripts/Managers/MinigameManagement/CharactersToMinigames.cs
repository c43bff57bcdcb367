/*
 * Maps characters to minigames in both directions through static dictionaries. On the first lookup
 * they are built from a table asset loaded from Resources. That asset's pairs are also copied into
 * a backup list, so SetBkpMinigameRelations can restore them after SetRelationPair replaces the
 * mapping with a single pairing. Lookups for an absent key return a fallback character or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    /// <summary>
    /// Holds the relations between characters and minigames.
    /// </summary>
    public class CharactersToMinigames : MonoBehaviour
    {
        [Serializable]
        public sealed class RelationPair
        {
            [SerializeField]
            private CharacterTypes _characterType;

            public CharacterTypes CharacterType => _characterType;

            [SerializeField]
            private MinigameTypes _minigameType;

            public MinigameTypes MinigameType => _minigameType;

            public RelationPair(CharacterTypes characterType, MinigameTypes minigameType)
            {
                _characterType = characterType;
                _minigameType = minigameType;
            }
        }

        /// <summary>
        /// The list is created on demand, so callers never receive null even when nothing was
        /// serialized.
        /// </summary>
        public List<RelationPair> RelationPairs
        {
            get
            {
                if (_relationPairs == null)
                {
                    _relationPairs = new List<RelationPair>();
                }

                return _relationPairs;
            }
        }

        [SerializeField]
        private List<RelationPair> _relationPairs;
        /// <summary>
        /// These dictionaries are static and shared by all instances. They stay null until Init or
        /// SetRelationPair assigns them.
        /// </summary>
        private static Dictionary<MinigameTypes, CharacterTypes> _minigamesRelation;
        private static Dictionary<CharacterTypes, List<MinigameTypes>> _charactersRelation;

        private static List<RelationPair> _bkpRelationPairs = new List<RelationPair>();

        /// <summary>
        /// Init method. Creates relation dictionaries.
        /// Must be called before class usage.
        /// </summary>
        private static void Init()
        {
            // The table asset must exist at this Resources path.
            var relationPairs = Resources.Load<CharactersToMinigames>("Settings/CharactersToMinigamesTable").RelationPairs;
            SetMinigameRelations(relationPairs);
            // Init runs only while the dictionaries are null, so the backup is normally filled
            // once.
            BackupRelations(relationPairs);
        }

        private static void SetMinigameRelations(List<RelationPair> relationPairs)
        {
            // When several characters list the same minigame, the first pair in list order wins.
            // For example, (A,X) then (B,X) maps X to A.
            _minigamesRelation = relationPairs
                .GroupBy(pair => pair.MinigameType, pair => pair.CharacterType)
                .ToDictionary(
                    group => group.Key,
                    group => group.ToList().FirstOrDefault()
                );
            // Each character maps to all of its minigames in list order, and duplicates are kept.
            _charactersRelation = relationPairs
                .GroupBy(pair => pair.CharacterType, pair => pair.MinigameType)
                .ToDictionary(
                    group => group.Key,
                    group => group.ToList());
        }

        /// <summary>
        /// Use this method to deactivate Startup Minigame
        /// </summary>
        public static void SetBkpMinigameRelations()
        {
            // If Init has never run, there is nothing to restore and the current relations stay.
            if (_bkpRelationPairs.Count == 0) return;
            _minigamesRelation = _bkpRelationPairs
                .GroupBy(pair => pair.MinigameType, pair => pair.CharacterType)
                .ToDictionary(
                    group => group.Key,
                    group => group.ToList().FirstOrDefault()
                );
            _charactersRelation = _bkpRelationPairs
                .GroupBy(pair => pair.CharacterType, pair => pair.MinigameType)
                .ToDictionary(
                    group => group.Key,
                    group => group.ToList());
        }
        
        private static void BackupRelations(List<RelationPair> relationPairs)
        {
            foreach (var relationPair in relationPairs)
            {
                _bkpRelationPairs.Add(relationPair);
            }
        }

        /// <summary>
        /// Gets character type for minigame type.
        /// </summary>
        /// <param name="minigameType">Minigame type.</param>
        /// <returns>Character type.</returns>
        public static CharacterTypes GetCharacterType(MinigameTypes minigameType)
        {
            // If SetRelationPair ran before any lookup, the dictionaries are already set. In that
            // case the table is never loaded and the backup stays empty.
            if (_minigamesRelation == null)
            {
                Init();
            }

            if (!_minigamesRelation.ContainsKey(minigameType))
            {
                // An unmapped minigame falls back to CharacterTypes.Alyonka.
                return CharacterTypes.Alyonka;
            }
            return _minigamesRelation[minigameType];
        }

        /// <summary>
        /// Gets minigame release types list for character. 
        /// </summary>
        /// <param name="characterType">Character type.</param>
        /// <returns>Collection of available minigame types.</returns>
        public static List<MinigameTypes> GetMinigameTypes(CharacterTypes characterType)
        {
            if (_charactersRelation == null)
            {
                Init();
            }

            if (!_charactersRelation.ContainsKey(characterType))
            {
                // Callers must handle null for a character without minigames.
                return null;
            }
            return _charactersRelation[characterType];
        }
        
        public static void SetRelationPair(CharacterTypes characterType, MinigameTypes minigameType)
        {
            // Every enum value gets a pair. Only the given minigame gets the given character, and
            // all others go to CharacterTypes.Default. For example, (C, B) makes
            // GetMinigameTypes(C) return just [B]. The backup list is left untouched.
            var relationPairs = new List<RelationPair>();
            var allMinigameTypes = (MinigameTypes[])Enum.GetValues(typeof(MinigameTypes));
            foreach (var minigameTypeVal in allMinigameTypes)
            {
                relationPairs.Add(minigameTypeVal == minigameType
                    ? new RelationPair(characterType, minigameTypeVal)
                    : new RelationPair(CharacterTypes.Default, minigameTypeVal));
            }
            SetMinigameRelations(relationPairs);
        }
    }
}
