/*
 * Picks a random element from an enumerable, or returns a shuffled copy of it, using
 * UnityEngine.Random for both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
    public static class CollectionsGenericExtentoins
    {
        #region Public Static Methods

        /// <summary>
        /// Method for evaluating randome list or enumerable element.
        /// </summary>
        public static T RandomElement<T>(this IEnumerable<T> source)
        {
            if(source == null)
                throw new ArgumentException("Source is null!");

            // Count() and ElementAt each walk the source, so a lazy sequence is enumerated twice.
            int count = source.Count();
            
            if(count < 1)
                throw new ArgumentException("Source is empty!");

            // The integer Random.Range excludes its upper bound, so the index falls in 0..count-1.
            return source.ElementAt(UnityEngine.Random.Range(0, count));
        }

        /// <summary>
        /// Method for shuffling list elements.
        /// </summary>
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
        {
            // The shuffle works on a copy, so the source is left unchanged.
            List<T> buffer = new List<T>(source);

            for(int i = 0, max = source.Count(); i < max; ++i)
            {
                // This is a Fisher–Yates step: position i swaps with a random index in [i, max).
                // For three items, i = 0 picks from 0..2 and i = 1 picks from 1..2.
                int randomElement = UnityEngine.Random.Range(i, max);
                T tempElement = buffer[i];

                buffer[i] = buffer[randomElement];
                buffer[randomElement] = tempElement;
            }

            return buffer;
        }

        #endregion // Public Static Methods
    }
}
