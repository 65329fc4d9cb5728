/*
 * Event data for sounds: the looped and completed events carry nothing, their shared Empty
 * instances hiding EventArgs.Empty; state changes carry the new playing flag.
 */
using System;

namespace CYDAVIK.AudioServices.V1.Events
{
    public class SoundLoopedEventArgs : EventArgs
    {
        public static readonly new SoundLoopedEventArgs Empty = new SoundLoopedEventArgs();
    }

    public class SoundCompletedEventArgs : EventArgs
    {
        public static readonly new SoundCompletedEventArgs Empty = new SoundCompletedEventArgs();
    }

    public class SoundStateChangedEventArgs : EventArgs
    {
        public SoundStateChangedEventArgs(bool isPlaying)
        {
            IsPlaying = isPlaying;
        }

        public bool IsPlaying { get; }
    }
}
