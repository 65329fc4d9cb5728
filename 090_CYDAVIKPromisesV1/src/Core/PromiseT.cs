/*
 * Adds a result value to Promise: Resolve(T) stores the value while pending, then settles through
 * the base Resolve. Every Then, Chain and Catch here builds on the base Next, Chain and CatchInto,
 * so failures, cancel forwarding and late callbacks behave as for untyped promises. Value is read
 * when a callback runs, after this promise has resolved. Typed Then and Catch pass Value on to the
 * promise they return.
 */
using System;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Promises.V1.Core
{
    public class Promise<T> : Promise, IPromise<T>
    {
        public Promise()
        {
        }

        public Promise(string name) : base(name)
        {
        }

        public T Value { get; private set; }

        public static IPromise<T> Resolved(T value)
        {
            var promise = new Promise<T>();
            promise.Resolve(value);
            return promise;
        }

        public static new IPromise<T> Failed(Exception exception)
        {
            var promise = new Promise<T>();
            promise.Fail(exception);
            return promise;
        }

        public void Resolve(T value)
        {
            // A second Resolve on a settled promise keeps the first value; the base Resolve then
            // ignores the call.
            if (State == PromiseState.Pending)
            {
                Value = value;
            }
            Resolve();
        }

        public IPromise<T> Then(Action<T> onResolved)
        {
            var next = new Promise<T>();
            return Next(next, () => { onResolved(Value); next.Resolve(Value); });
        }

        public IPromise<T> Then<T1>(Action<T, T1> onResolved, T1 arg1)
        {
            return Then(value => onResolved(value, arg1));
        }

        public IPromise<T> Then<T1, T2>(Action<T, T1, T2> onResolved, T1 arg1, T2 arg2)
        {
            return Then(value => onResolved(value, arg1, arg2));
        }

        public IPromise<T> Then<T1, T2, T3>(Action<T, T1, T2, T3> onResolved, T1 arg1, T2 arg2, T3 arg3)
        {
            return Then(value => onResolved(value, arg1, arg2, arg3));
        }

        public IPromise Then<TPromise>(Func<T, TPromise> onResolved) where TPromise : IPromise
        {
            return Chain(() => onResolved(Value));
        }

        public IPromise Chain(Func<T, IPromise> next)
        {
            return Chain(() => next(Value));
        }

        public IPromise<TOut> Chain<TOut>(Func<T, IPromise<TOut>> next)
        {
            return Chain(() => next(Value));
        }

        public IPromise Chain<T1>(Func<T, T1, IPromise> next, T1 arg1)
        {
            return Chain(() => next(Value, arg1));
        }

        public IPromise<TOut> Chain<T1, TOut>(Func<T, T1, IPromise<TOut>> next, T1 arg1)
        {
            return Chain(() => next(Value, arg1));
        }

        public new IPromise<T> Catch(Action<Exception> onFailed)
        {
            var next = new Promise<T>();
            // A resolved source passes its value on. After a handled failure, Value was never set
            // and is default(T), so the returned promise resolves with that default.
            return CatchInto(next, onFailed, () => next.Resolve(Value));
        }
    }
}
