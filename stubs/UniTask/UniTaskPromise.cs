// Stand-in for UniTask (Cysharp.Threading.Tasks): the completion cell behind UniTask and UniTask<T>.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Holds the outcome of one operation and the continuations waiting for it. Continuations run
    /// on the thread that completes it (the frame loop's thread for every wait of this library).
    /// </summary>
    internal class UniTaskPromise
    {
        private readonly object _gate = new object();
        /// <summary>
        /// Any number of continuations can wait here. UniTask's own completion core accepts a
        /// single continuation and throws on a second await.
        /// </summary>
        private List<Action> _continuations;
        private ExceptionDispatchInfo _error;

        internal UniTaskStatus Status { get; private set; }

        internal bool TrySetResult()
        {
            return Complete(UniTaskStatus.Succeeded, null);
        }

        internal bool TrySetException(Exception exception)
        {
            if (exception is OperationCanceledException)
                return Complete(UniTaskStatus.Canceled, ExceptionDispatchInfo.Capture(exception));
            return Complete(UniTaskStatus.Faulted, ExceptionDispatchInfo.Capture(exception));
        }

        internal bool TrySetCanceled(CancellationToken cancellationToken = default)
        {
            return Complete(UniTaskStatus.Canceled, ExceptionDispatchInfo.Capture(new OperationCanceledException(cancellationToken)));
        }

        /// <summary>Throws the stored exception when the operation failed or was canceled.</summary>
        internal void ThrowIfFailed()
        {
            if (Status == UniTaskStatus.Pending)
                throw new InvalidOperationException("The UniTask has not completed yet.");
            _error?.Throw();
        }

        internal void OnCompleted(Action continuation)
        {
            lock (_gate)
            {
                if (Status == UniTaskStatus.Pending)
                {
                    (_continuations ??= new List<Action>()).Add(continuation);
                    return;
                }
            }
            Run(continuation);
        }

        private bool Complete(UniTaskStatus status, ExceptionDispatchInfo error)
        {
            List<Action> continuations;
            lock (_gate)
            {
                if (Status != UniTaskStatus.Pending)
                    return false;
                _error = error;
                Status = status;
                continuations = _continuations;
                _continuations = null;
            }
            if (continuations != null)
                foreach (var continuation in continuations)
                    Run(continuation);
            return true;
        }

        private static void Run(Action continuation)
        {
            try
            {
                continuation();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }
    }

    internal sealed class UniTaskPromise<T> : UniTaskPromise
    {
        private T _result;

        internal bool TrySetResult(T result)
        {
            if (Status != UniTaskStatus.Pending)
                return false;
            _result = result;
            return TrySetResult();
        }

        internal T GetResult()
        {
            ThrowIfFailed();
            return _result;
        }
    }
}
