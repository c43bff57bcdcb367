/*
 * Holds per-session progress in memory, with no storage of its own. For each minigame type it
 * tracks which item indexes were already handed out, so picks don't repeat until all have been
 * used. It also keeps two flags that change as they are read. PersistentData exposes one instance,
 * and Discard clears the indexes and the first-time flag.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DRARITEC.PatrolQuest.Assets.Scripts.PlayerData
{
    public class LevelProgress
    {
        /// <summary>
        /// For each of these four types, the indexes already handed out in the current cycle.
        /// </summary>
        private readonly Dictionary<MinigameTypes, List<int>> _minigameSymbolIndexes = new Dictionary<MinigameTypes, List<int>>
        {
            {MinigameTypes.Light, new List<int>() },
            {MinigameTypes.Puzzle, new List<int>() },
            {MinigameTypes.Freezing, new List<int>() },
            {MinigameTypes.NatureControl, new List<int>() },
        };

        private bool _deviceRepair = true;
        private bool _isFirstTimeMapStarted = true;

        public bool GetDeviceRepair
        {
            get
            {
                // Flips on every read and returns the new value. It starts as true, so reads give
                // false, true, false and so on.
                _deviceRepair = !_deviceRepair;
                return _deviceRepair;
            }
        }

        public bool IsFirstTimeMapStarted
        {
            get
            {
                // True only on the first read after creation or after Discard.
                var value = _isFirstTimeMapStarted;
                _isFirstTimeMapStarted = false;
                return value;
            }
        }

        public int GetAvailableMinigameIndex(MinigameTypes minigameType, int itemsCount)
        {
            if (!_minigameSymbolIndexes.ContainsKey(minigameType))
            {
                Debug.LogError($"[LevelProgress::GetAvailableMinigameIndex] Minigame type {minigameType} not found");
            }

            // When every index has been used, the cycle restarts with an empty list.
            if (_minigameSymbolIndexes[minigameType].Count == itemsCount)
            {
                _minigameSymbolIndexes[minigameType].Clear();
            }

            var indexList = _minigameSymbolIndexes[minigameType];
            var availableIndexes = new List<int>();
            for (var i = 0; i < itemsCount; i++)
            {
                if (indexList.Contains(i))
                {
                    continue;
                }

                availableIndexes.Add(i);
            }

            // Example: itemsCount 3 with 0 and 2 used leaves only 1, which is returned and
            // recorded. The next call finds 3 used and clears the list first.
            var availableIndex = availableIndexes[Random.Range(0, availableIndexes.Count)];
            _minigameSymbolIndexes[minigameType].Add(availableIndex);
            return availableIndex;
        }

        public void Discard()
        {
            foreach (var indexList in _minigameSymbolIndexes)
            {
                indexList.Value.Clear();
            }

            _isFirstTimeMapStarted = true;
        }
    }
}
