using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.TextMeshProExtensions
{
    /// <summary>
    /// Extension methods for List&lt;Highlight&gt;
    /// </summary>
    public static class HighlightListExtensions
    {
        /// <summary>
        /// Converts a list of Highlights into a list of a UI Element type
        /// </summary>
        /// <typeparam name="T">Make Type be any UI Element type that is on the the RectTransform of each highlight (for example: Image, Text, Button, etc.)</typeparam>
        /// <param name="highlights">List&lt;Highlight&gt; to convert</param>
        /// <returns></returns>
        public static List<T> ToListType<T>(this List<Highlight> highlights) where T : UnityEngine.Component
        {
            // Always returns a new list, empty when no highlight carries a T.
            List<T> list = new List<T>();

            foreach (Highlight highlight in highlights)
            {
                // Highlights whose GameObject has been destroyed compare equal to null and are
                // skipped.
                if (highlight.RectTransform != null)
                {
                    T element = highlight.RectTransform.GetComponent<T>();
                    // Highlights without a T component are left out, so the result can be shorter
                    // than the input and indices need not match.
                    if (element != null)
                    {
                        list.Add(element);
                    }
                }
            }
            return list;
        }
    }
}
