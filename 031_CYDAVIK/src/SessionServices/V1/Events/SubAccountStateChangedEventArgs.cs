/*
 * Event data for SubAccountService.StateChanged, carrying SessionStarted on login or SessionEnded
 * on logout.
 */
using System;

namespace CYDAVIK.SessionServices.V1.Events
{
    public class SubAccountStateChangedEventArgs : EventArgs
    {
        public SubAccountStateChangedEventType SessionEventType { get; set; }

        public SubAccountStateChangedEventArgs(SubAccountStateChangedEventType sessionEventType)
        {
            SessionEventType = sessionEventType;
        }
    }
}
