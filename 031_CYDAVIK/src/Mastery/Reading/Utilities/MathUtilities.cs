using System;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.Utilities
{
    /// <summary>
    /// Random numbers between an inclusive minimum and an exclusive maximum (the minimum when both
    /// are equal), and float comparison within a tolerance.
    /// </summary>
    public static class MathUtilities
    {
        public static int GetRandom(int inclusiveMin, int exclusiveMax)
        {
            return exclusiveMax <= inclusiveMin ? inclusiveMin : UnityEngine.Random.Range(inclusiveMin, exclusiveMax);
        }

        public static float GetRandom(float inclusiveMin, float exclusiveMax)
        {
            return UnityEngine.Random.Range(inclusiveMin, exclusiveMax);
        }

        /// <summary>
        /// A random value in the range that is not one of the excluded values; the minimum when every
        /// value is excluded.
        /// </summary>
        public static int GetRandomExcept(int inclusiveMin, int exclusiveMax, ICollection<int> excluded)
        {
            var allowed = new List<int>();
            for (var i = inclusiveMin; i < exclusiveMax; i++)
            {
                if (!excluded.Contains(i))
                {
                    allowed.Add(i);
                }
            }
            return allowed.Count == 0 ? inclusiveMin : allowed[UnityEngine.Random.Range(0, allowed.Count)];
        }

        public static bool IsApproximately(float a, float b, float tolerance = 0.0001f)
        {
            return Math.Abs(a - b) <= tolerance;
        }
    }
}
