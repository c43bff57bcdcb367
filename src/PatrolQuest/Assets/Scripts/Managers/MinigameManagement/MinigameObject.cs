/*
 * Holds one minigame's settings: which minigame types it offers and which level numbers exclude
 * it. Exclusions are inclusive level ranges, each tagged with a condition. SkipForLevel checks
 * whether a level falls in a range that has the requested condition. ExclusionLevels expands the
 * after-victory ranges into a flat list of level numbers. OnValidate clamps every range into level
 * IDs 1 to 44.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    /// <summary>
    /// Minigame object data structure
    /// </summary>
    public class MinigameObject : AbstractMinigameObject
    {
        #region NestedTypes

        /// <summary>
        /// Serialized list of exclusion ranges; a null or empty list excludes nothing.
        /// </summary>
        [Serializable]
        private class LevelsSet
        {
            #region NestedTypes

            [Serializable]
            private class RangesWrapper :
                AbstractListWrapper<Range>
            {
            }

            /// <summary>
            /// Inclusive level range [_minBound, _maxBound] that applies under one exclusion
            /// condition.
            /// </summary>
            [Serializable]
            private class Range
            {
                #region Fields

                [SerializeField]
                private int _minBound;

                [SerializeField]
                private int _maxBound;

                [SerializeField]
                private ExclusionConditions _exclusionCondition;

                #endregion // Fields

                #region Properties

                public ExclusionConditions ExclusionCondition
                {
                    get
                    {
                        return _exclusionCondition;
                    }
                }

                #endregion // Properties

                #region Methods

                /// <summary>
                /// Both bounds are inclusive, so a range 3..5 contains 3, 4 and 5.
                /// </summary>
                public bool Contains(int valueToCheck)
                {
                    return _minBound <= valueToCheck && valueToCheck <= _maxBound;
                }

                /// <summary>
                /// Clamps both bounds into [minBound, maxBound], then collapses an inverted range
                /// onto its upper bound. Example with limits 1..44: 0..50 becomes 1..44, and 30..10
                /// becomes 10..10.
                /// </summary>
                public void OnValidate(int minBound, int maxBound)
                {
                    _minBound = Mathf.Clamp(_minBound, minBound, maxBound);
                    _maxBound = Mathf.Clamp(_maxBound, minBound, maxBound);
                    if (_minBound > _maxBound)
                    {
                        _minBound = _maxBound;
                    }
                }

                /// <summary>
                /// Lists every level in the range, e.g. 3..5 gives [3, 4, 5]. This relies on
                /// OnValidate keeping min at or below max, because the count max - min + 1 would
                /// otherwise be zero or negative.
                /// </summary>
                public List<int> ExclusionLevels()
                {
                    return Enumerable.Range(_minBound, _maxBound - _minBound + 1).ToList();
                }

                #endregion // Methods
            }

            #endregion // NestedTypes

            #region Fields

            [SerializeField]
            private RangesWrapper _ranges;

            #endregion // Fields

            #region Methods

            /// <summary>
            /// True only if some range with exactly this condition contains the level; ranges with
            /// the other condition are ignored.
            /// </summary>
            public bool Contains(int valueToCheck, ExclusionConditions exclusionCondition)
            {
                return _ranges != null &&
                       _ranges.Where(range => (range.ExclusionCondition == exclusionCondition)).Any(range => (range.Contains(valueToCheck)));
            }

            public void OnValidate(int minBound, int maxBound)
            {
                if (null == _ranges)
                {
                    return;
                }

                foreach (var range in _ranges)
                {
                    range.OnValidate(minBound, maxBound);
                }
            }

            /// <summary>
            /// Returns null when there are no ranges at all. Returns an empty list when ranges
            /// exist but none is AfterVictoryOnLevel. Overlapping ranges yield repeated level
            /// numbers, since SelectMany does not remove duplicates.
            /// </summary>
            public List<int> ExclusionLevels()
            {
                if ((null != _ranges) && (_ranges.Count > 0))
                {
                    return _ranges.Where(range => (range.ExclusionCondition == ExclusionConditions.AfterVictoryOnLevel))
                                  .SelectMany(range => (range.ExclusionLevels())).ToList();
                }
                else
                {
                    return null;
                }
            }

            #endregion // Methods
        }

        #endregion // NestedTypes

        #region Constants

        /// <summary>
        /// Inclusive bounds that OnValidate forces every exclusion range into.
        /// </summary>
        private const int MinLevelID = 1;
        private const int MaxLevelID = 44;

        #endregion // Constants

        #region Fields

        [SerializeField]
        private List<MinigameTypes> _availableMinigames;

        [SerializeField]
        private LevelsSet _levelsToExclude;

        #endregion // Fields

        #region NestedTypes

        public enum ExclusionConditions
        {
            AfterVictoryOnLevel,
            ForLevel
        }

        #endregion // NestedTypes

        #region Properties

        public List<MinigameTypes> AvailableMinigames
        {
            get
            {
                return _availableMinigames;
            }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Text that doesn't parse as an integer gives false. Parsed numbers are checked with the
        /// default ForLevel condition.
        /// </summary>
        public bool SkipForLevel(string levelID)
        {
            var parsedLevelID = -1;
            return int.TryParse(levelID, out parsedLevelID) && SkipForLevel(parsedLevelID);
        }

        /// <summary>
        /// True when any of the given levels falls in an AfterVictoryOnLevel range, e.g. after wins
        /// on levels {2, 7} with a range 5..8. An empty sequence gives false.
        /// </summary>
        public bool SkipForLevels(IEnumerable<int> levelIDValues)
        {
            return (levelIDValues.Count() > 0) &&
                levelIDValues.Any((levelID) => (SkipForLevel(levelID, ExclusionConditions.AfterVictoryOnLevel)));
        }

        /// <summary>
        /// With no level set configured, nothing is ever skipped.
        /// </summary>
        public bool SkipForLevel(int levelNumber, ExclusionConditions exclusionCondition = ExclusionConditions.ForLevel)
        {
            return (null != _levelsToExclude) && (_levelsToExclude.Contains(levelNumber, exclusionCondition));
        }

        /// <summary>
        /// Null when no level set exists; otherwise the after-victory levels from
        /// LevelsSet.ExclusionLevels, which may also be null.
        /// </summary>
        public List<int> ExclusionLevels()
        {
            if (null == _levelsToExclude)
            {
                return null;
            }

            return _levelsToExclude.ExclusionLevels();
        }

        /// <summary>
        /// Keeps serialized ranges within MinLevelID..MaxLevelID, so ExclusionLevels always sees
        /// ordered bounds.
        /// </summary>
        private void OnValidate()
        {
            if (_levelsToExclude != null)
            {
                _levelsToExclude.OnValidate(MinLevelID, MaxLevelID);
            }
        }

        #endregion // Methods
    }
}
