/*
 * Bit flags: Launched | Clicked gives 5, and HasFlag(None) is always true.
 */
using System;

namespace CYDAVIK.WordLayouts.Widgets.TimedWordID.WordTile
{
    [Flags]
    public enum WordTileState
    {
        None = 0,
        Launched = 1,
        Flipped = 2,
        Clicked = 4,
        Speeding = 8
    }
}
