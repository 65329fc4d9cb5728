// Stand-in for UniTask (Cysharp.Threading.Tasks): UniTask's static waits and combinators, run on the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        public static UniTask<T> FromResult<T>(T value)
        {
            return new UniTask<T>(value);
        }

        public static UniTask FromException(Exception exception)
        {
            var promise = new UniTaskPromise();
            promise.TrySetException(exception);
            return new UniTask(promise);
        }

        public static UniTask FromCanceled(CancellationToken cancellationToken = default)
        {
            var promise = new UniTaskPromise();
            promise.TrySetCanceled(cancellationToken);
            return new UniTask(promise);
        }

        /// <summary>Runs the action in the frame loop's next Update; callable from any thread.</summary>
        public static void Post(Action action, PlayerLoopTiming timing = PlayerLoopTiming.Update)
        {
            // The timing argument is ignored in this stub, so the action always runs at Update;
            // UniTask posts it to the given PlayerLoopTiming.
            FrameLoop.Add(() =>
            {
                action();
                return false;
            });
        }

        public static UniTask Create(Func<UniTask> factory)
        {
            return factory();
        }

        /// <summary>Ends after the frame loop's time (scaled, or unscaled with ignoreTimeScale) has advanced by the delay.</summary>
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            return Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale, delayTiming, cancellationToken, cancelImmediately);
        }

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            var elapsed = 0.0;
            // delayTiming is ignored in this stub, so time is always counted at Update; UniTask
            // counts it at the given timing.
            return FrameLoop.Wait(() => (elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) >= delayTimeSpan.TotalSeconds,
                cancellationToken, cancelImmediately);
        }

        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            var frames = 0;
            return FrameLoop.Wait(() => ++frames >= delayFrameCount, cancellationToken, cancelImmediately);
        }

        /// <summary>Continues in the frame loop's next Update.</summary>
        public static YieldAwaitable Yield()
        {
            return new YieldAwaitable(false);
        }

        public static UniTask NextFrame(CancellationToken cancellationToken, bool cancelImmediately = false)
        {
            return FrameLoop.Wait(() => true, cancellationToken, cancelImmediately);
        }

        /// <summary>Continues at the end of the current frame.</summary>
        public static YieldAwaitable WaitForEndOfFrame()
        {
            return new YieldAwaitable(true);
        }

        public static UniTask WaitForEndOfFrame(CancellationToken cancellationToken, bool cancelImmediately = false)
        {
            return FrameLoop.Wait(() => true, cancellationToken, cancelImmediately, true);
        }

        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            // The timing argument is ignored in this stub, so WaitUntil and WaitWhile always check
            // at Update; UniTask checks at the given timing.
            return FrameLoop.Wait(predicate, cancellationToken, cancelImmediately);
        }

        public static UniTask WaitWhile(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            return FrameLoop.Wait(() => !predicate(), cancellationToken, cancelImmediately);
        }

        public static UniTask WhenAll(params UniTask[] tasks)
        {
            var promise = new UniTaskPromise();
            var pending = tasks.Length;
            if (pending == 0)
                return CompletedTask;
            foreach (var task in tasks)
            {
                task.OnFinished(exception =>
                {
                    if (exception != null)
                        promise.TrySetException(exception);
                    else if (Interlocked.Decrement(ref pending) == 0)
                        promise.TrySetResult();
                });
            }
            return new UniTask(promise);
        }

        public static UniTask WhenAll(IEnumerable<UniTask> tasks)
        {
            return WhenAll(tasks.ToArray());
        }

        public static async UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks)
        {
            var array = tasks.ToArray();
            var results = new T[array.Length];
            await WhenAll(array.Select((task, index) => StoreResult(task, results, index)));
            return results;
        }

        private static async UniTask StoreResult<T>(UniTask<T> task, T[] results, int index)
        {
            results[index] = await task;
        }

        /// <summary>Ends with the index of the first task to end (its failure is thrown).</summary>
        public static UniTask<int> WhenAny(params UniTask[] tasks)
        {
            var promise = new UniTaskPromise<int>();
            for (var i = 0; i < tasks.Length; i++)
            {
                var index = i;
                tasks[i].OnFinished(exception =>
                {
                    if (exception == null)
                        promise.TrySetResult(index);
                    else
                        promise.TrySetException(exception);
                });
            }
            return new UniTask<int>(promise);
        }
    }
}
