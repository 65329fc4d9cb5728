// Stand-in for UniTask (Cysharp.Threading.Tasks): awaiting the engine's AsyncOperation and UnityWebRequestAsyncOperation.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    public static class UnityAsyncExtensions
    {
        public static AsyncOperationAwaiter GetAwaiter(this AsyncOperation asyncOperation)
        {
            return new AsyncOperationAwaiter(asyncOperation);
        }

        /// <summary>Ends when the request is done; a failed request does not throw (the caller reads its result).</summary>
        public static UnityWebRequestAsyncOperationAwaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOperation)
        {
            return new UnityWebRequestAsyncOperationAwaiter(asyncOperation);
        }

        /// <summary>Ends when the operation is done (checked once a frame), reporting its progress meanwhile.</summary>
        public static UniTask ToUniTask(this AsyncOperation asyncOperation, IProgress<float> progress = null, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (asyncOperation.isDone)
                return UniTask.CompletedTask;
            // The timing argument is never passed to FrameLoop.Wait, whereas UniTask polls the
            // operation at the chosen player-loop timing.
            return FrameLoop.Wait(() =>
            {
                progress?.Report(asyncOperation.progress);
                return asyncOperation.isDone;
            }, cancellationToken, cancelImmediately);
        }

        public readonly struct AsyncOperationAwaiter : ICriticalNotifyCompletion
        {
            private readonly AsyncOperation _asyncOperation;

            public AsyncOperationAwaiter(AsyncOperation asyncOperation)
            {
                _asyncOperation = asyncOperation;
            }

            public bool IsCompleted => _asyncOperation.isDone;

            public void GetResult()
            {
            }

            public void OnCompleted(Action continuation)
            {
                _asyncOperation.ToUniTask().GetAwaiter().OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }

        public readonly struct UnityWebRequestAsyncOperationAwaiter : ICriticalNotifyCompletion
        {
            private readonly UnityWebRequestAsyncOperation _asyncOperation;

            public UnityWebRequestAsyncOperationAwaiter(UnityWebRequestAsyncOperation asyncOperation)
            {
                _asyncOperation = asyncOperation;
            }

            public bool IsCompleted => _asyncOperation.isDone;

            /// <summary>
            /// Returns the request whatever its result. Awaiting a UnityWebRequestAsyncOperation in
            /// UniTask throws UnityWebRequestException when the request fails.
            /// </summary>
            public UnityWebRequest GetResult()
            {
                return _asyncOperation.webRequest;
            }

            public void OnCompleted(Action continuation)
            {
                _asyncOperation.ToUniTask().GetAwaiter().OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }
    }
}
