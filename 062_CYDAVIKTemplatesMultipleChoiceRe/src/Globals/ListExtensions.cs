using System.Collections.Generic;

namespace CYDAVIK.TemplatesMultipleChoiceReading
{
    public static class ListExtensions
    {
        /// <summary>
        /// Fisher-Yates shuffle in place. Unity's int Random.Range excludes the max, so n + 1
        /// allows k to equal n.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            var n = list.Count;
            while (n > 1)
            {
                n--;
                var k = UnityEngine.Random.Range(0, n + 1);
                (list[n], list[k]) = (list[k], list[n]);
            }
        }
    }
}
