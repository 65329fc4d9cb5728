// Stand-in for Unity's coroutine types: Coroutine (run by EngineLoop), yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private int _waitFrame;
        private float _resumeTime;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal bool WaitsForEndOfFrame
        {
            get { return _wait is WaitForEndOfFrame; }
        }

        internal void Stop()
        {
            _done = true;
            _owner._coroutines.Remove(this);
        }

        // True when what the coroutine yielded lets it go on now (in the phase the caller runs).
        internal bool Ready(bool endOfFrame)
        {
            if (_done || endOfFrame != WaitsForEndOfFrame)
            {
                return false;
            }
            if (endOfFrame)
            {
                return true;
            }
            if (Time.frameCount <= _waitFrame)
            {
                return false;
            }
            switch (_wait)
            {
                case WaitForSeconds _:
                    return Time.time >= _resumeTime;
                case WaitForSecondsRealtime _:
                    return Time.realtimeSinceStartup >= _resumeTime;
                case Coroutine other:
                    return other._done;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return true;
            }
        }

        // Runs the routine (and the routines it yields) until it waits for something or ends.
        internal void Step()
        {
            while (!_done)
            {
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, _owner);
                    Stop();
                    return;
                }
                if (_done)
                {
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _wait = current;
                _waitFrame = Time.frameCount;
                if (current is WaitForSeconds seconds)
                {
                    _resumeTime = Time.time + seconds._seconds;
                }
                else if (current is WaitForSecondsRealtime realtime)
                {
                    _resumeTime = Time.realtimeSinceStartup + realtime._seconds;
                }
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    /// <summary>
    /// In Unity, WaitForSecondsRealtime is a CustomYieldInstruction with a settable waitTime. Here
    /// it is a plain YieldInstruction, and Coroutine.Ready times it against realtimeSinceStartup.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSecondsRealtime(float time)
        {
            _seconds = time;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !_predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return _predicate(); }
        }
    }

    // An operation that ends on a later frame; other stand-ins derive from it and call Complete.
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;
        private float _progress;

        internal AsyncOperation()
        {
        }

        public bool isDone { get; private set; }

        public float progress
        {
            get { return isDone ? 1f : _progress; }
        }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value(this);
                }
                else
                {
                    _completed += value;
                }
            }
            remove { _completed -= value; }
        }

        internal void SetProgress(float value)
        {
            _progress = value;
        }

        internal void Complete()
        {
            if (isDone)
            {
                return;
            }
            isDone = true;
            Action<AsyncOperation> callbacks = _completed;
            _completed = null;
            callbacks?.Invoke(this);
        }

        // An operation that runs its work and completes at the start of the next frame.
        internal static AsyncOperation NextFrame(Action work)
        {
            AsyncOperation operation = new AsyncOperation();
            EngineLoop.Post(() =>
            {
                work?.Invoke();
                operation.Complete();
            });
            return operation;
        }
    }
}
