using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.Promises.V1.Core.Events;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Promises.V1.Core
{
    public class Promise : IPromise
    {
        private List<Action> _onSettled = new List<Action>();
        private readonly List<Action<float>> _onProgress = new List<Action<float>>();
        // Promises this one waits on: a cancel asked of this one is passed on to them.
        private readonly List<IPromise> _waitsOn = new List<IPromise>();

        public Promise()
        {
        }

        /// <summary>
        /// The name only tells promises apart when debugging.
        /// </summary>
        public Promise(string name) : this()
        {
            Name = name;
        }

        public string Name { get; }
        public PromiseState State { get; private set; }
        protected Exception Exception { get; private set; }

        public event EventHandler<PromiseCancelRequestedEventArgs> CancelRequested;

        public static IPromise Resolved()
        {
            var promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public static IPromise Failed(Exception exception)
        {
            var promise = new Promise();
            promise.Fail(exception);
            return promise;
        }

        public void Resolve()
        {
            Settle(PromiseState.Resolved, null);
        }

        public void Fail(Exception exception)
        {
            Settle(PromiseState.Rejected, exception);
        }

        /// <summary>
        /// Only a pending promise settles; later calls are ignored.
        /// </summary>
        protected void Settle(PromiseState state, Exception exception)
        {
            if (State != PromiseState.Pending)
            {
                return;
            }
            State = state;
            Exception = exception;
            var callbacks = _onSettled;
            _onSettled = null;
            _waitsOn.Clear();
            foreach (var callback in callbacks)
            {
                callback();
            }
        }

        protected void OnSettled(Action callback)
        {
            if (State == PromiseState.Pending)
            {
                _onSettled.Add(callback);
            }
            else
            {
                callback();
            }
        }

        /// <summary>
        /// Raises CancelRequested on a pending promise and passes the request on to the promises it
        /// waits on; what cancelling means is up to the handlers.
        /// </summary>
        public void RequestCancel()
        {
            if (State != PromiseState.Pending)
            {
                return;
            }
            CancelRequested?.Invoke(this, new PromiseCancelRequestedEventArgs());
            foreach (var promise in _waitsOn.ToArray())
            {
                promise.RequestCancel();
            }
        }

        public IPromise Progress(Action<float> onProgress)
        {
            _onProgress.Add(onProgress);
            return this;
        }

        public void SetProgress(float progress)
        {
            foreach (var onProgress in _onProgress.ToArray())
            {
                onProgress(progress);
            }
        }

        /// <summary>
        /// Settles this promise as the given one settles, resolving through resolve.
        /// </summary>
        internal void Follow(IPromise source, Action resolve)
        {
            _waitsOn.Add(source);
            source.Then(resolve);
            source.Catch(Fail);
        }

        /// <summary>
        /// Runs step once this promise resolves. A failure of this promise, or an exception thrown by
        /// step, fails next instead.
        /// </summary>
        protected TNext Next<TNext>(TNext next, Action step) where TNext : Promise
        {
            next._waitsOn.Add(this);
            OnSettled(() =>
            {
                if (State == PromiseState.Rejected)
                {
                    next.Fail(Exception);
                    return;
                }
                try
                {
                    step();
                }
                catch (Exception exception)
                {
                    next.Fail(exception);
                }
            });
            return next;
        }

        public IPromise Then(Action onResolved)
        {
            var next = new Promise();
            return Next(next, () => { onResolved(); next.Resolve(); });
        }

        public IPromise Then(Func<IPromise> onResolved)
        {
            return Chain(onResolved);
        }

        public IPromise Then<T1>(Action<T1> onResolved, T1 arg1)
        {
            return Then(() => onResolved(arg1));
        }

        public IPromise Then<T1, T2>(Action<T1, T2> onResolved, T1 arg1, T2 arg2)
        {
            return Then(() => onResolved(arg1, arg2));
        }

        public Promise Chain(Func<IPromise> next)
        {
            var chained = new Promise();
            return Next(chained, () => chained.Follow(next(), chained.Resolve));
        }

        IPromise IPromise.Chain(Func<IPromise> next)
        {
            return Chain(next);
        }

        public IPromise<TOut> Chain<TOut>(Func<IPromise<TOut>> next)
        {
            var chained = new Promise<TOut>();
            return Next(chained, () =>
            {
                var source = next();
                chained.Follow(source, () => chained.Resolve(source.Value));
            });
        }

        public IPromise Chain<T1>(Func<T1, IPromise> next, T1 arg1)
        {
            return Chain(() => next(arg1));
        }

        public IPromise Chain<T1, T2>(Func<T1, T2, IPromise> next, T1 arg1, T2 arg2)
        {
            return Chain(() => next(arg1, arg2));
        }

        public IPromise<TOut> Chain<T1, T2, TOut>(Func<T1, T2, IPromise<TOut>> next, T1 arg1, T2 arg2)
        {
            return Chain(() => next(arg1, arg2));
        }

        public IPromise Catch(Action<Exception> onFailed)
        {
            var next = new Promise();
            return CatchInto(next, onFailed, next.Resolve);
        }

        /// <summary>
        /// Runs onFailed when this promise fails. next resolves (through resolve) once this promise
        /// resolved or its failure was handled, and fails if onFailed throws.
        /// </summary>
        protected TNext CatchInto<TNext>(TNext next, Action<Exception> onFailed, Action resolve) where TNext : Promise
        {
            next._waitsOn.Add(this);
            OnSettled(() =>
            {
                try
                {
                    if (State == PromiseState.Rejected)
                    {
                        onFailed(Exception);
                    }
                    resolve();
                }
                catch (Exception exception)
                {
                    next.Fail(exception);
                }
            });
            return next;
        }

        /// <summary>
        /// Runs onSettled whether this promise resolves or fails; the returned promise then settles
        /// as this one did, or fails if onSettled throws.
        /// </summary>
        public IPromise Finally(Action onSettled)
        {
            var next = new Promise();
            next._waitsOn.Add(this);
            OnSettled(() =>
            {
                try
                {
                    onSettled();
                }
                catch (Exception exception)
                {
                    next.Fail(exception);
                }
                next.Settle(State, Exception);
            });
            return next;
        }

        public Promise All(params IPromise[] promises)
        {
            return All((IEnumerable<IPromise>)promises);
        }

        IPromise IPromise.All(params IPromise[] promises)
        {
            return All(promises);
        }

        /// <summary>
        /// Resolves this promise when every given promise has resolved, or fails it with the first
        /// failure. A cancel asked of this promise goes to all of them.
        /// </summary>
        public Promise All(IEnumerable<IPromise> promises)
        {
            var list = promises.ToList();
            var left = list.Count;
            _waitsOn.AddRange(list);
            if (left == 0)
            {
                Resolve();
            }
            foreach (var promise in list)
            {
                promise.Then(() =>
                {
                    if (--left == 0)
                    {
                        Resolve();
                    }
                });
                promise.Catch(Fail);
            }
            return this;
        }

        public Promise Sequence(params Func<IPromise>[] steps)
        {
            return Sequence((IEnumerable<Func<IPromise>>)steps);
        }

        IPromise IPromise.Sequence(params Func<IPromise>[] steps)
        {
            return Sequence(steps);
        }

        /// <summary>
        /// Starts each step when the one before has resolved and resolves this promise after the
        /// last. A failing step fails it. A cancel request is passed on to the running step, which
        /// decides: a step that fails on it stops the sequence, one that still resolves goes on.
        /// </summary>
        public Promise Sequence(IEnumerable<Func<IPromise>> steps)
        {
            var remaining = new Queue<Func<IPromise>>(steps);
            void RunNext()
            {
                if (State != PromiseState.Pending)
                {
                    return;
                }
                if (remaining.Count == 0)
                {
                    Resolve();
                    return;
                }
                IPromise step;
                try
                {
                    step = remaining.Dequeue()();
                }
                catch (Exception exception)
                {
                    Fail(exception);
                    return;
                }
                _waitsOn.Clear();
                _waitsOn.Add(step);
                step.Then(RunNext);
                step.Catch(Fail);
            }
            RunNext();
            return this;
        }
    }
}
