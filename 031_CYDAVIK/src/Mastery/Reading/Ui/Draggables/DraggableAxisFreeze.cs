/*
 * Bit flags for drag axes to freeze; None is 1, not 0.
 */
using System;

namespace CYDAVIK.Mastery.Reading.Ui.Draggables
{
    [Flags]
    public enum DraggableAxisFreeze
    {
        None = 1,
        X = 2,
        Y = 4,
        Z = 8
    }
}
