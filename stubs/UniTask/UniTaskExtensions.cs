// Stand-in for UniTask (Cysharp.Threading.Tasks): conversions to and from Task, Forget and cancellation helpers.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskExtensions
    {
        /// <summary>Ends with the Task; continues on the caller's SynchronizationContext (the frame loop) unless told not to.</summary>
        public static async UniTask AsUniTask(this Task task, bool useCurrentSynchronizationContext = true)
        {
            await task.ConfigureAwait(useCurrentSynchronizationContext);
        }

        public static async UniTask<T> AsUniTask<T>(this Task<T> task, bool useCurrentSynchronizationContext = true)
        {
            return await task.ConfigureAwait(useCurrentSynchronizationContext);
        }

        public static async Task<T> AsTask<T>(this UniTask<T> task)
        {
            return await task;
        }

        /// <summary>Lets the task run on; a failure is logged through Debug.LogException, a cancellation is ignored.</summary>
        public static void Forget(this UniTask task)
        {
            task.OnFinished(exception =>
            {
                if (exception != null && !(exception is OperationCanceledException))
                    Debug.LogException(exception);
            });
        }

        public static void Forget<T>(this UniTask<T> task)
        {
            ((UniTask)task).Forget();
        }

        /// <summary>Ends as the task does, or as canceled as soon as the token is canceled.</summary>
        public static UniTask AttachExternalCancellation(this UniTask task, CancellationToken cancellationToken)
        {
            if (!cancellationToken.CanBeCanceled)
                return task;
            if (cancellationToken.IsCancellationRequested)
                return UniTask.FromCanceled(cancellationToken);
            var promise = new UniTaskPromise();
            var registration = cancellationToken.Register(() => promise.TrySetCanceled(cancellationToken));
            task.OnFinished(exception =>
            {
                registration.Dispose();
                if (exception == null)
                    promise.TrySetResult();
                else
                    promise.TrySetException(exception);
            });
            return new UniTask(promise);
        }

        public static async UniTask ContinueWith(this UniTask task, Action continuationFunction)
        {
            await task;
            continuationFunction();
        }

        public static UniTask.Awaiter GetAwaiter(this IEnumerable<UniTask> tasks)
        {
            return UniTask.WhenAll(tasks).GetAwaiter();
        }
    }

    public readonly partial struct UniTask
    {
        /// <summary>Calls done once the task ends: with null on success, else with its exception.</summary>
        internal void OnFinished(Action<Exception> done)
        {
            var awaiter = GetAwaiter();
            awaiter.OnCompleted(() =>
            {
                Exception error = null;
                try
                {
                    awaiter.GetResult();
                }
                catch (Exception exception)
                {
                    error = exception;
                }
                done(error);
            });
        }
    }
}
