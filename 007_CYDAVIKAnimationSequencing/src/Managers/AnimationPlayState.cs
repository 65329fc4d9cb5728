/*
 * Bit flags for playback state: Started and both pause kinds combine freely, and Stopped means no
 * flag is set.
 */
namespace CYDAVIK.AnimationSequencing.Managers
{
    internal enum AnimationPlayState : byte
    {
        Stopped = 0,
        Started = 1 << 0,
        LocalPause = 1 << 1,
        GlobalPause = 1 << 2
    }
}
