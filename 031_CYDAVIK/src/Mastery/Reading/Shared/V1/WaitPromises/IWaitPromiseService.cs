/*
 * Creates or runs timed wait promises, optionally tagged so they can be cancelled by that tag.
 */
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises
{
    public interface IWaitPromiseService
    {
        IWaitPromise Create(float time, string coroutineTag = null);
        IPromise Run(float time, string coroutineTag = null);
        void Cancel(string coroutineTag);
    }
}
