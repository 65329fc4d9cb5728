/*
 * Wraps the level info, which is assigned once in the constructor.
 */
using System;
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.GameSdk.V1.Events
{
    public class LevelStartedEventArgs : EventArgs
    {
        public ILevelInfo LevelInfo { get; private set; }

        public LevelStartedEventArgs(ILevelInfo levelInfo)
        {
            LevelInfo = levelInfo;
        }
    }
}
