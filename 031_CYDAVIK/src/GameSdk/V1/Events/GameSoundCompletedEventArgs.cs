/*
 * Carries no data, so the shared Empty instance can be reused on every raise.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Events
{
    public class GameSoundCompletedEventArgs : EventArgs
    {
        public static readonly GameSoundCompletedEventArgs Empty = new GameSoundCompletedEventArgs();
    }
}
