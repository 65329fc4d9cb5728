namespace CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine
{
    /// <summary>
    /// Passing true stops the update instead of running it.
    /// </summary>
    internal delegate void DoneButtonUpdateFunctionToCall(bool kill = false);

    internal enum DropTargetNames
    {
        Shelf1,
        Shelf2,
        Shelf3,
        Anchor,
        Trigger1,
        Trigger2,
        Trigger3,
        Trigger4,
        Dunk,
        SlimeTrigger,
        BossTrigger1,
        BossTrigger2,
        BossTrigger3,
        BossTrigger4
    }
}
