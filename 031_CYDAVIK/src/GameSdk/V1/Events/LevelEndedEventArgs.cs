/*
 * Wraps the level-ended response. The property is assigned only in the constructor, through its
 * private setter.
 */
using System;
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.V1.Events
{
    public class LevelEndedEventArgs : EventArgs
    {
        public IGameLevelEndedResponse GameLevelEndedResponse { get; private set; }

        public LevelEndedEventArgs(IGameLevelEndedResponse gameLevelEndedResponse)
        {
            GameLevelEndedResponse = gameLevelEndedResponse;
        }
    }
}
