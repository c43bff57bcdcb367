/*
 * Places the character slot row horizontally to suit the screen's aspect ratio and the number of
 * characters shown. ConfigureAspectPosition picks the configured aspect closest to the current
 * screen, then moves the slot root by that entry's XOffset plus an offset computed from slot
 * positions and a per-count table. Slots and FirstSlotFrontPosition expose the slot objects that
 * CharacterManager attaches characters to.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement
{
    public class CharacterSlots : MonoBehaviour
    {
        [SerializeField]
        private Transform _slotsRoot = null;

        /// <summary>
        /// Ordered slot objects; index n holds the n-th selected character and _slots[0] is the
        /// front position.
        /// </summary>
        [SerializeField]
        private List<GameObject> _slots = null;

        public List<GameObject> Slots
        {
            get { return _slots; }
        }

        public Vector3 FirstSlotFrontPosition
        {
            get { return _slots[0].transform.position; }
        }

        /// <summary>
        /// Inspector-serialized, so values saved in the scene or prefab replace these defaults;
        /// each entry's XOffset is the base shift for that aspect.
        /// </summary>
        [SerializeField]
        public List<CharacterSlotsAspectSettings> AspectSettings = new List<CharacterSlotsAspectSettings>
        {
            new CharacterSlotsAspectSettings() { AspectRatio = new Vector2(16, 9) }
            , new CharacterSlotsAspectSettings() { AspectRatio = new Vector2(16, 10) }
            , new CharacterSlotsAspectSettings() { AspectRatio = new Vector2(533, 276) }
            , new CharacterSlotsAspectSettings() { AspectRatio = new Vector2(4, 3) }
            , new CharacterSlotsAspectSettings() { AspectRatio = new Vector2(3, 2) }
        };

        /// <summary>
        /// Indexed by characters count minus one, so it needs at least as many entries as
        /// characters can be placed.
        /// </summary>
        [SerializeField]
        private List<float> _cameraOffsetByCharacterCount = null;

        /// <summary>
        /// Expects charactersCount between 1 and the slot count, since it is used as an index
        /// through GetAdditionalOffset.
        /// </summary>
        public void ConfigureAspectPosition(int charactersCount)
        {
            int closestAspectIndex = -1;
            decimal closestAspectDifference = 0M;

            // Screen ratio rounded to two decimals, e.g. 1920x1080 gives 1.78, which equals the
            // 16:9 factor exactly.
            decimal currentAspectFactor = decimal.Round((decimal)Screen.width / Screen.height, 2);

            for (int aspectIndex = 0; aspectIndex < AspectSettings.Count; aspectIndex++)
            {
                CharacterSlotsAspectSettings settings = AspectSettings[aspectIndex];
                decimal aspectFactor = settings.AspectFactor;

                decimal difference = Math.Abs(currentAspectFactor - aspectFactor);

                // Strictly smaller differences win, so on a tie the earlier entry is kept.
                if (closestAspectIndex != -1 && difference >= closestAspectDifference)
                {
                    continue;
                }

                closestAspectIndex = aspectIndex;
                closestAspectDifference = difference;

                // An exact match cannot be beaten, so the search stops.
                if (closestAspectDifference == 0M)
                {
                    break;
                }
            }

            // Only possible when AspectSettings is empty.
            if (closestAspectIndex == -1)
            {
                Debug.LogError("[CharacterSlots::Start] Current aspect ratio wasn't found");
                return;
            }

            CharacterSlotsAspectSettings closestAspectSettings = AspectSettings[closestAspectIndex];
            float dynamicOffsetX = closestAspectSettings.XOffset + GetAdditionalOffset(charactersCount);

            // Only x comes from the computed offset; y and z are taken from this object's own
            // local position, not from the slot root's.
            _slotsRoot.localPosition = new Vector3(dynamicOffsetX, transform.localPosition.y,
                transform.localPosition.z);
        }

        /// <summary>
        /// Sums the last slot's local x, the absolute local x of the last occupied slot, one unit
        /// per unused slot and the table entry for this count. For example, with 4 slots at x 0,
        /// -1, -2, -3 and 2 characters: -3 + 1 + 2 + table[1].
        /// </summary>
        private float GetAdditionalOffset(int charactersCount)
        {
            // charactersCount - 1 - indexer shift
            return _slots[_slots.Count - 1].transform.localPosition.x +
                   Math.Abs(_slots[charactersCount - 1].transform.localPosition.x) + (_slots.Count - charactersCount) +
                   _cameraOffsetByCharacterCount[charactersCount - 1];
        }
    }
}
