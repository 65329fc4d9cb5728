/*
 * Reports whether a sound is now playing, through an immutable flag.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Events
{
    public class GameSoundStateChangedEventArgs : EventArgs
    {
        public bool IsPlaying { get; }

        public GameSoundStateChangedEventArgs(bool isPlaying)
        {
            IsPlaying = isPlaying;
        }

        /// <summary>
        /// Started and Stopped are shared immutable instances, so raisers reuse them instead of
        /// allocating new ones.
        /// </summary>
        public static readonly GameSoundStateChangedEventArgs Started = new GameSoundStateChangedEventArgs(true);
        public static readonly GameSoundStateChangedEventArgs Stopped = new GameSoundStateChangedEventArgs(false);
    }
}
