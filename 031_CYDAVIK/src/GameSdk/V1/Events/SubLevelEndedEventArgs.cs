/*
 * Carries the integer id of the sub-level that ended, set only in the constructor.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Events
{
    public class SubLevelEndedEventArgs : EventArgs
    {
        public int SubLevelId { get; private set; }

        public SubLevelEndedEventArgs(int subLevelId)
        {
            SubLevelId = subLevelId;
        }
    }
}
