/*
 * A timed wait: Run starts it and returns a promise, and Cancel takes an exception.
 */
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises
{
    public interface IWaitPromise
    {
        IPromise Run();
        void Cancel(System.Exception exception);
    }
}
