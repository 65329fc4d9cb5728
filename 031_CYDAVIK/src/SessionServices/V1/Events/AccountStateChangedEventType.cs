using System;

#nullable enable
namespace CYDAVIK.SessionServices.V1.Events
{
    /// <summary>
    /// Enum for Account Events
    /// </summary>
    public enum AccountStateChangedEventType
    {
        /// <summary>
        /// Raised through AccountStateChangedHandler when ISessionService starts or ends the main
        /// account session.
        /// </summary>
        SessionStarted,
        SessionEnded
    }

    /// <summary>
    /// Account State Change delegate interface
    /// </summary>
    public delegate void AccountStateChangedHandler(object sender, AccountStateChangedEventArgs e);
}
