using System;

#nullable enable
namespace CYDAVIK.SessionServices.V1.Events
{
    /// <summary>
    /// Enum for SubAccountChangedEventArgs
    /// </summary>
    public enum SubAccountStateChangedEventType
    {
        /// <summary>
        /// Same pair as the account events, but raised by ISubAccountService for sub account login
        /// and logout.
        /// </summary>
        SessionStarted,
        SessionEnded
    }

    /// <summary>
    /// SubAccount State Change delegate interface
    /// </summary>
    public delegate void SubAccountStateChangedHandler(object sender, SubAccountStateChangedEventArgs e);
}
