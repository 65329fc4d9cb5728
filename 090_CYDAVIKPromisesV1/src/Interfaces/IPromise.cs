using System;
using System.Collections.Generic;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Events;

namespace CYDAVIK.Promises.V1.Interfaces
{
    /// <summary>
    /// A result that comes later: it resolves or fails once. Callbacks added after it settled run at
    /// once, in the same call. A failure skips Then and Chain and reaches the next Catch.
    /// </summary>
    public interface IPromise
    {
        PromiseState State { get; }
        event EventHandler<PromiseCancelRequestedEventArgs> CancelRequested;

        void Resolve();
        void Fail(Exception exception);
        void RequestCancel();

        IPromise Then(Action onResolved);
        IPromise Then(Func<IPromise> onResolved);
        IPromise Then<T1>(Action<T1> onResolved, T1 arg1);
        IPromise Then<T1, T2>(Action<T1, T2> onResolved, T1 arg1, T2 arg2);

        IPromise Chain(Func<IPromise> next);
        IPromise<TOut> Chain<TOut>(Func<IPromise<TOut>> next);
        IPromise Chain<T1>(Func<T1, IPromise> next, T1 arg1);
        IPromise Chain<T1, T2>(Func<T1, T2, IPromise> next, T1 arg1, T2 arg2);
        IPromise<TOut> Chain<T1, T2, TOut>(Func<T1, T2, IPromise<TOut>> next, T1 arg1, T2 arg2);

        IPromise Catch(Action<Exception> onFailed);
        IPromise Finally(Action onSettled);

        IPromise Progress(Action<float> onProgress);
        void SetProgress(float progress);

        IPromise All(params IPromise[] promises);
        IPromise Sequence(params Func<IPromise>[] steps);
    }
}
