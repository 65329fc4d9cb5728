/*
 * Holds look-at viewers, can pause them, and points all of them at one new target.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.LookAt
{
    public interface ILookAtService
    {
        bool IsPaused { get; set; }

        void AddViewer(ILookAtTargetController newViewer);
        void RemoveViewer(ILookAtTargetController oldViewer);
        void RemoveAllViewers();
        void SetTargetForAll(UnityEngine.Transform newTarget);
    }
}
