/*
 * Typed promise contract: Value holds the result once resolved. Then overloads taking an Action
 * receive it and return a promise with the same value. Then with a Func, and Chain, start another
 * promise from it.
 */
using System;

namespace CYDAVIK.Promises.V1.Interfaces
{
    /// <summary>
    /// A promise that resolves with a value; Then callbacks receive it and pass it on.
    /// </summary>
    public interface IPromise<T> : IPromise
    {
        T Value { get; }

        void Resolve(T value);

        IPromise<T> Then(Action<T> onResolved);
        IPromise<T> Then<T1>(Action<T, T1> onResolved, T1 arg1);
        IPromise<T> Then<T1, T2>(Action<T, T1, T2> onResolved, T1 arg1, T2 arg2);
        IPromise<T> Then<T1, T2, T3>(Action<T, T1, T2, T3> onResolved, T1 arg1, T2 arg2, T3 arg3);
        IPromise Then<TPromise>(Func<T, TPromise> onResolved) where TPromise : IPromise;

        IPromise Chain(Func<T, IPromise> next);
        IPromise<TOut> Chain<TOut>(Func<T, IPromise<TOut>> next);
        IPromise Chain<T1>(Func<T, T1, IPromise> next, T1 arg1);
        IPromise<TOut> Chain<T1, TOut>(Func<T, T1, IPromise<TOut>> next, T1 arg1);

        /// <summary>
        /// Hides the base Catch so a chain built on a typed promise stays typed after the catch.
        /// </summary>
        new IPromise<T> Catch(Action<Exception> onFailed);
    }
}
