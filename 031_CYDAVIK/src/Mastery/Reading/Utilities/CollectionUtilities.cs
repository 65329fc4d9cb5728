/*
 * List helpers built on MathUtilities random numbers: picking, removing and filtering random
 * elements, two in-place shuffles (one avoids a given order), and a one-step rotation. Every
 * helper indexes or mutates the list passed in.
 */
using System;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.Utilities
{
    public static class CollectionUtilities
    {
        public static T RandomElement<T>(this IList<T> sourceList)
        {
            var index = MathUtilities.GetRandom(0, sourceList.Count);
            return sourceList[index];
        }

        /// <summary>
        /// Tries random indices, recording each one that fails the predicate and drawing the next
        /// from those not yet tried. Once every index is recorded the loop stops, and the element
        /// at the current index is returned whether or not it matches.
        /// </summary>
        public static T RandomElementWhich<T>(this IList<T> sourceList, Func<T, bool> predicate)
        {
            var index = MathUtilities.GetRandom(0, sourceList.Count);
            var ignoredIndexes = new HashSet<int>();

            while (!predicate(sourceList[index]))
            {
                if (ignoredIndexes.Count == sourceList.Count)
                {
                    break;
                }

                ignoredIndexes.Add(index);
                index = MathUtilities.GetRandomExcept(0, sourceList.Count, ignoredIndexes);
            }

            return sourceList[index];
        }

        /// <summary>
        /// Removes the chosen element, so repeated calls draw without replacement.
        /// </summary>
        public static T PopRandomElement<T>(this IList<T> sourceList)
        {
            var index = MathUtilities.GetRandom(0, sourceList.Count);
            var item = sourceList[index];
            sourceList.RemoveAt(index);
            return item;
        }

        /// <summary>
        /// Walks from the end, swapping each position n with a random position from GetRandom(0, n
        /// + 1), in the manner of Fisher–Yates.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            var n = list.Count;
            while (n > 1)
            {
                n--;
                var k = MathUtilities.GetRandom(0, n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// A list whose count differs from orderToAvoid is left untouched. The shuffle tracks
        /// whether any settled position differs from orderToAvoid; if none has by n == 1, the first
        /// two elements are swapped. Example: [A, B, C] avoiding [A, B, C], with C left last,
        /// becomes [B, A, C] at the final step. A two-element list is always swapped.
        /// </summary>
        public static void ShuffleAvoidOrder<T>(this IList<T> list, IList<T> orderToAvoid)
        {
            if (list.Count != orderToAvoid.Count)
            {
                return;
            }

            var hasShuffled = false;
            var n = list.Count;
            while (n > 1)
            {
                n--;
                int k;
                if (n == 1 && !hasShuffled)
                {
                    k = 0; //fix for last
                }
                else
                {
                    k = MathUtilities.GetRandom(0, n + 1);
                }

                var value = list[k];
                list[k] = list[n];
                list[n] = value;

                if (!hasShuffled)
                {
                    if (!list[n].Equals(orderToAvoid[n]))
                    {
                        hasShuffled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Forward moves each element one index up and the last one to the front, so [1, 2, 3]
        /// becomes [3, 1, 2]; backward gives [2, 3, 1]. Lists with fewer than two elements are left
        /// as they are.
        /// </summary>
        public static void RotateElements<T>(this IList<T> sourceList, bool forward)
        {
            if (sourceList.Count < 2)
            {
                return;
            }

            T temp;

            if (forward)
            {
                temp = sourceList[sourceList.Count - 1];
                for (var i = sourceList.Count - 1; i > 0; i--)
                {
                    sourceList[i] = sourceList[i - 1];
                }

                sourceList[0] = temp;
            }
            else
            {
                temp = sourceList[0];
                for (var i = 0; i < sourceList.Count - 1; i++)
                {
                    sourceList[i] = sourceList[i + 1];
                }

                sourceList[sourceList.Count - 1] = temp;
            }
        }
    }
}
