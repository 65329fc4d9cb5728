/*
 * Carries no data, so the shared Empty instance can be reused on every raise.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Events
{
    public class GameSoundLoopedEventArgs : EventArgs
    {
        public static readonly GameSoundLoopedEventArgs Empty = new GameSoundLoopedEventArgs();
    }
}
