/*
 * Playback states that SoundPlayInstance uses to tell stops from completions.
 */
namespace CYDAVIK.AudioService
{
    internal enum SoundState
    {
        StandBy,
        Stopped,
        Restarting,
        Playing,
        Complete,
        Paused
    }
}
