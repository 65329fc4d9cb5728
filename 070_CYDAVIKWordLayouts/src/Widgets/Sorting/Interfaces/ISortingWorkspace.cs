/*
 * Sorting workspace contract: plays the dropzone labels in turn, with an int pause defaulting to
 * 1000 and a cancellation token, and receives a flag saying whether a game block event paused
 * play.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.WordLayouts.Widgets.Sorting.Interfaces
{
    public interface ISortingWorkspace
    {
        /// <summary>
        /// Plays Dropzones Labels' vo and animation
        /// </summary>
        UniTask PlayDropzoneLabels(int pauseDurationBetweenDropzones = 1000,
            CancellationToken cancellationToken = default);

        void OnGameBlockEventTriggered(bool paused);
    }
}
