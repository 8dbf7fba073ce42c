using System;
using System.Collections.Generic;

namespace Core.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Moves index to the next position in the list; past the end it wraps to 0 when loop is set, otherwise it stays
        /// and false is returned. An index beyond a list that has shrunk also wraps. False for an empty list.
        /// </summary>
        public static bool Next<T>(this List<T> list, ref int index, bool loop)
        {
            if (index + 1 < list.Count)
            {
                index++;
                return true;
            }
            if (!loop || list.Count == 0)
            {
                return false;
            }
            index = 0;
            return true;
        }

        /// <summary>
        /// Picks an element at random, each with odds weightOf(element) / totalWeight; uniformly when totalWeight is 0.
        /// </summary>
        public static T WeightedSelection<T>(this List<T> list, float totalWeight, Func<T, float> weightOf)
        {
            if (totalWeight <= 0)
            {
                return list[UnityEngine.Random.Range(0, list.Count)];
            }
            float pick = UnityEngine.Random.value * totalWeight;
            for (int i = 0; i < list.Count; i++)
            {
                pick -= weightOf(list[i]);
                if (pick < 0)
                {
                    return list[i];
                }
            }
            return list[list.Count - 1];
        }
    }
}
