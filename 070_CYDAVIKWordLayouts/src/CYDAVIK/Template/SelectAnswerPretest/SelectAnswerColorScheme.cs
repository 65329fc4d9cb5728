/*
 * Maps each HighlightState to the Unity color shown for it, with None mapped to fully transparent.
 */
using CYDAVIK.Template.SelectAnswerPretest.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Template.SelectAnswerPretest
{
    public static class SelectAnswerColorScheme
    {
        /// <summary>
        /// Shared static table; indexing it with a state that is not listed throws
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<HighlightState, Color> HighlightDict = new Dictionary<HighlightState, Color>()
        {
            { HighlightState.None, Color.clear },
            { HighlightState.Select, Color.cyan },
            { HighlightState.CorrectAnswer, Color.green },
            { HighlightState.WrongAnswer, Color.red },
        };
    }
}
