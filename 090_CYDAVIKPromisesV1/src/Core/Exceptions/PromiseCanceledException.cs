namespace CYDAVIK.Promises.V1.Core.Exceptions
{
    /// <summary>
    /// The failure a promise's owner gives it when a cancel was asked for.
    /// </summary>
    public class PromiseCanceledException : PromiseException
    {
        public PromiseCanceledException() : base("The promise was canceled.")
        {
        }
    }
}
