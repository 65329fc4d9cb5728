/*
 * Immutable arguments that tell handlers whether a game start is a replay.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Events
{
    public class GameStartedEventArgs : EventArgs
    {
        public bool IsReplay { get; }

        public GameStartedEventArgs(bool isReplay)
        {
            IsReplay = isReplay;
        }
    }
}
