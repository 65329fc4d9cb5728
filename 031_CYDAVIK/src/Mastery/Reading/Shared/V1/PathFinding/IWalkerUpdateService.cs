/*
 * Keeps a set of walkers, can pause them all, and starts or stops a single walker on request.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.PathFinding
{
    public interface IWalkerUpdateService
    {
        bool IsPaused { get; set; }
        void AddWalker(IWalkerController newWalker);
        void RemoveWalker(IWalkerController oldWalker);
        void RemoveAllWalkers();
        void StartWalker(IWalkerController walkerToStart);
        void StopWalker(IWalkerController walkerToStop);
    }
}
