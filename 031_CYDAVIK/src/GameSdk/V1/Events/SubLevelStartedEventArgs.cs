/*
 * Carries the integer id of the sub-level that started, set only in the constructor.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Events
{
    public class SubLevelStartedEventArgs : EventArgs
    {
        public int SubLevelId { get; private set; }

        public SubLevelStartedEventArgs(int subLevelId)
        {
            SubLevelId = subLevelId;
        }
    }
}
