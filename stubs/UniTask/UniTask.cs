// Stand-in for UniTask (Cysharp.Threading.Tasks): the awaitable UniTask and UniTask<T> structs.
using System;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus
    {
        Pending = 0,
        Succeeded = 1,
        Faulted = 2,
        Canceled = 3
    }

    /// <summary>An operation without a result; default is an already completed task. May be awaited more than once.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        public static readonly UniTask CompletedTask = default;

        /// <summary>
        /// Unlike UniTask, whose pooled sources allow only one await, the promise here keeps its
        /// outcome, so Status and GetResult stay valid after the task ends.
        /// </summary>
        private readonly UniTaskPromise _promise;

        internal UniTask(UniTaskPromise promise)
        {
            _promise = promise;
        }

        public UniTaskStatus Status => _promise?.Status ?? UniTaskStatus.Succeeded;

        public Awaiter GetAwaiter()
        {
            return new Awaiter(_promise);
        }

        /// <summary>True when the task was canceled; other failures still throw.</summary>
        public UniTask<bool> SuppressCancellationThrow()
        {
            var promise = new UniTaskPromise<bool>();
            OnFinished(exception =>
            {
                if (exception == null || exception is OperationCanceledException)
                    promise.TrySetResult(exception != null);
                else
                    promise.TrySetException(exception);
            });
            return new UniTask<bool>(promise);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTaskPromise _promise;

            internal Awaiter(UniTaskPromise promise)
            {
                _promise = promise;
            }

            public bool IsCompleted => _promise == null || _promise.Status != UniTaskStatus.Pending;

            public void GetResult()
            {
                _promise?.ThrowIfFailed();
            }

            /// <summary>Runs the continuation when the task ends (at once when it already has).</summary>
            public void OnCompleted(Action continuation)
            {
                if (_promise == null)
                    continuation();
                else
                    _promise.OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }
    }

    /// <summary>An operation with a result of type T. May be awaited more than once.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly UniTaskPromise<T> _promise;
        private readonly T _result;

        internal UniTask(T result)
        {
            _promise = null;
            _result = result;
        }

        internal UniTask(UniTaskPromise<T> promise)
        {
            _promise = promise;
            _result = default;
        }

        public UniTaskStatus Status => _promise?.Status ?? UniTaskStatus.Succeeded;

        public Awaiter GetAwaiter()
        {
            return new Awaiter(this);
        }

        public static implicit operator UniTask(UniTask<T> task)
        {
            return task._promise == null ? UniTask.CompletedTask : new UniTask(task._promise);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTask<T> _task;

            internal Awaiter(UniTask<T> task)
            {
                _task = task;
            }

            public bool IsCompleted => _task._promise == null || _task._promise.Status != UniTaskStatus.Pending;

            public T GetResult()
            {
                return _task._promise == null ? _task._result : _task._promise.GetResult();
            }

            public void OnCompleted(Action continuation)
            {
                if (_task._promise == null)
                    continuation();
                else
                    _task._promise.OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }
    }
}
