namespace CYDAVIK.Promises.V1.Core
{
    /// <summary>
    /// Where a promise is. Running and NotResolved are the names some callers use for a promise that
    /// has not settled yet, so they equal Pending.
    /// </summary>
    public enum PromiseState
    {
        Pending,
        Resolved,
        Rejected,
        Running = Pending,
        NotResolved = Pending
    }
}
