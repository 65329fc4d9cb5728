/*
 * Public entry point for queuing activity preloads by CID and for stopping them.
 */
namespace CYDAVIK.ActivityPreloader.Runtime
{
    public interface IActivityPreloaderService
    {
        void QueueActivityForPreloading(string cid, bool prioritize = true);
        void Stop();
    }
}
