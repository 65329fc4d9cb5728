using System;

namespace CYDAVIK.Promises.V1.Core.Events
{
    /// <summary>
    /// Raised by RequestCancel; the owner of the promise decides what cancelling means.
    /// </summary>
    public class PromiseCancelRequestedEventArgs : EventArgs
    {
    }
}
