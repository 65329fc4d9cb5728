// Stand-in for UniTask (Cysharp.Threading.Tasks): runs UniTask's frame waits from the engine stand-in's EngineLoop events.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming
    {
        Update
    }

    public enum DelayType
    {
        DeltaTime
    }

    /// <summary>
    /// Steps run once a frame, at EngineLoop.Update or EngineLoop.EndOfFrame, until they return false.
    /// An Update step first runs in a later frame than the one it was added in (a step added between two
    /// ticks runs in the next tick); an end-of-frame step runs at the end of the current frame.
    /// </summary>
    internal static class FrameLoop
    {
        private struct Step
        {
            internal Func<bool> Next;
            internal int Frame;
            internal float Time;
        }

        private static readonly object _gate = new object();
        private static readonly List<Step> _addedUpdate = new List<Step>();
        private static readonly List<Step> _addedEndOfFrame = new List<Step>();
        private static List<Step> _update = new List<Step>();
        private static List<Step> _endOfFrame = new List<Step>();

        private static readonly Action _runUpdate = () => Run(ref _update, _addedUpdate, true);
        private static readonly Action _runEndOfFrame = () => Run(ref _endOfFrame, _addedEndOfFrame, false);
        private static int _lastFrame;

        internal static void Add(Func<bool> step, bool endOfFrame = false)
        {
            lock (_gate)
            {
                // EngineLoop.Reset (tests) drops the event handlers and sends time back: hook again, forget old waits.
                EngineLoop.Update -= _runUpdate;
                EngineLoop.Update += _runUpdate;
                EngineLoop.EndOfFrame -= _runEndOfFrame;
                EngineLoop.EndOfFrame += _runEndOfFrame;
                if (UnityEngine.Time.frameCount < _lastFrame)
                {
                    _addedUpdate.Clear();
                    _addedEndOfFrame.Clear();
                    _update.Clear();
                    _endOfFrame.Clear();
                }
                _lastFrame = UnityEngine.Time.frameCount;
                (endOfFrame ? _addedEndOfFrame : _addedUpdate).Add(new Step { Next = step, Frame = _lastFrame, Time = UnityEngine.Time.unscaledTime });
            }
        }

        /// <summary>A task that ends on the first frame isDone returns true (checked once a frame).</summary>
        internal static UniTask Wait(Func<bool> isDone, CancellationToken cancellationToken, bool cancelImmediately, bool endOfFrame = false)
        {
            if (cancellationToken.IsCancellationRequested)
                return UniTask.FromCanceled(cancellationToken);
            var promise = new UniTaskPromise();
            if (cancelImmediately && cancellationToken.CanBeCanceled)
            {
                var registration = cancellationToken.Register(() => promise.TrySetCanceled(cancellationToken));
                promise.OnCompleted(registration.Dispose);
            }
            Add(() =>
            {
                if (promise.Status != UniTaskStatus.Pending)
                    return false;
                if (cancellationToken.IsCancellationRequested)
                    return !promise.TrySetCanceled(cancellationToken);
                try
                {
                    return !(isDone() && promise.TrySetResult());
                }
                catch (Exception exception)
                {
                    return !promise.TrySetException(exception);
                }
            }, endOfFrame);
            return new UniTask(promise);
        }

        private static void Run(ref List<Step> steps, List<Step> added, bool nextFrameOnly)
        {
            lock (_gate)
            {
                for (var i = 0; i < added.Count; i++)
                {
                    if (!nextFrameOnly || UnityEngine.Time.frameCount > added[i].Frame || UnityEngine.Time.unscaledTime > added[i].Time)
                    {
                        steps.Add(added[i]);
                        added.RemoveAt(i--);
                    }
                }
            }
            var kept = new List<Step>(steps.Count);
            foreach (var step in steps)
            {
                bool again;
                try
                {
                    again = step.Next();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    again = false;
                }
                if (again)
                    kept.Add(step);
            }
            steps = kept;
        }
    }
}
