// Stand-in for UniTask (Cysharp.Threading.Tasks): awaiting Addressables' AsyncOperationHandle(<T>).
using System;
using System.Threading;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Cysharp.Threading.Tasks
{
    public static class AddressablesAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this AsyncOperationHandle handle)
        {
            return handle.ToUniTask().GetAwaiter();
        }

        public static UniTask<T>.Awaiter GetAwaiter<T>(this AsyncOperationHandle<T> handle)
        {
            return handle.ToUniTask().GetAwaiter();
        }

        /// <summary>
        /// The timing argument is ignored in this stub, so the handle is always polled at Update;
        /// UniTask runs the wait at the given PlayerLoopTiming.
        /// </summary>
        public static async UniTask ToUniTask(this AsyncOperationHandle handle, IProgress<float> progress = null, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false, bool autoReleaseWhenCanceled = false)
        {
            await WaitFor(handle, progress, cancellationToken, cancelImmediately, autoReleaseWhenCanceled);
        }

        /// <summary>Ends with the handle's result once it is done (checked once a frame); a failed handle throws its exception.</summary>
        public static async UniTask<T> ToUniTask<T>(this AsyncOperationHandle<T> handle, IProgress<float> progress = null, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false, bool autoReleaseWhenCanceled = false)
        {
            await WaitFor(handle, progress, cancellationToken, cancelImmediately, autoReleaseWhenCanceled);
            return handle.Result;
        }

        private static async UniTask WaitFor(AsyncOperationHandle handle, IProgress<float> progress, CancellationToken cancellationToken,
            bool cancelImmediately, bool autoReleaseWhenCanceled)
        {
            if (!handle.IsDone)
            {
                try
                {
                    await FrameLoop.Wait(() =>
                    {
                        progress?.Report(handle.PercentComplete);
                        return handle.IsDone;
                    }, cancellationToken, cancelImmediately);
                }
                catch (OperationCanceledException) when (autoReleaseWhenCanceled)
                {
                    Addressables.Release(handle);
                    throw;
                }
            }
            if (handle.Status == AsyncOperationStatus.Failed)
                throw handle.OperationException ?? new Exception("The Addressables operation failed.");
        }
    }
}
