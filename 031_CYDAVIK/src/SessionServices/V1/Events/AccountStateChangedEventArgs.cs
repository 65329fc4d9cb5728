/*
 * Event data for an account state change, carrying a single event type chosen by the sender.
 */
using System;

namespace CYDAVIK.SessionServices.V1.Events
{
    public class AccountStateChangedEventArgs : EventArgs
    {
        public AccountStateChangedEventType SessionEventType { get; set; }

        public AccountStateChangedEventArgs(AccountStateChangedEventType sessionEventType)
        {
            SessionEventType = sessionEventType;
        }
    }
}
