/*
 * Maps each highlight state to a Unity color: None transparent, Select cyan, correct green, wrong
 * red.
 */
using System.Collections.Generic;
using UnityEngine;
using CYDAVIK.WordLayouts.Widgets.WordAssociation.Interfaces;

namespace CYDAVIK.WordLayouts.Widgets.WordAssociation
{
    public static class WordAssociationColorScheme
    {
        /// <summary>
        /// Built once by the static constructor; indexing a state without an entry throws
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<HighlightState, Color> HighlightDict;

        static WordAssociationColorScheme() {
            HighlightDict = new Dictionary<HighlightState, Color> {
                { HighlightState.None, Color.clear },
                { HighlightState.Select, Color.cyan },
                { HighlightState.CorrectAnswer, Color.green },
                { HighlightState.WrongAnswer, Color.red }
            };
        }
    }
}
