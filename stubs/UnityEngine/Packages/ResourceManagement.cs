// Stand-in for UnityEngine.ResourceManagement (Addressables' operations and locations): an operation ends on a
// later frame of the engine loop, with its status, result, error, Completed callbacks and Task.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>
    /// Runs the work on a later frame of the package loop and shares the outcome with every handle
    /// made on the same operation state. Progress is only 0 or 1 in this stub.
    /// </summary>
    public enum AsyncOperationStatus
    {
        None = 0,
        Succeeded = 1,
        Failed = 2
    }

    // The state behind a handle; handles are structs that share it.
    internal sealed class OperationState
    {
        private readonly List<(Delegate key, Action action)> _completed = new List<(Delegate, Action)>();
        private readonly TaskCompletionSource<object> _task = new TaskCompletionSource<object>();
        internal AsyncOperationStatus _status;
        internal object _result;
        internal Exception _exception;
        internal bool _done;
        internal bool _released;

        internal Task<object> Task
        {
            get { return _task.Task; }
        }

        // Runs compute on the frame after this one and ends with its result (or fails with what it throws).
        internal static OperationState Start(Func<object> compute, Action<object> onSuccess = null)
        {
            OperationState state = new OperationState();
            int frame = Time.frameCount;
            PackageLoop.Add(() =>
            {
                if (Time.frameCount <= frame)
                {
                    return false;
                }
                object result = null;
                Exception error = null;
                try
                {
                    result = compute();
                }
                catch (Exception e)
                {
                    error = e;
                }
                state.Finish(result, error, onSuccess);
                return true;
            });
            return state;
        }

        // Ends when the work's task has ended and a frame has passed.
        internal static OperationState Start(Func<Task<object>> work, Action<object> onSuccess = null)
        {
            OperationState state = new OperationState();
            int frame = Time.frameCount;
            Task<object> task;
            try
            {
                task = work();
            }
            catch (Exception e)
            {
                task = System.Threading.Tasks.Task.FromException<object>(e);
            }
            PackageLoop.Add(() =>
            {
                if (Time.frameCount <= frame || !task.IsCompleted)
                {
                    return false;
                }
                Exception error = task.IsFaulted ? task.Exception.GetBaseException() : task.IsCanceled ? new OperationCanceledException() : null;
                state.Finish(error == null ? task.Result : null, error, onSuccess);
                return true;
            });
            return state;
        }

        private void Finish(object result, Exception error, Action<object> onSuccess)
        {
            _result = result;
            _exception = error;
            _status = error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            _done = true;
            if (error != null)
            {
                Debug.LogError(error.GetType().Name + ": " + error.Message);
            }
            else
            {
                onSuccess?.Invoke(result);
            }
            _task.TrySetResult(result);
            foreach ((Delegate _, Action action) in _completed.ToList())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            _completed.Clear();
        }

        // A callback added after the end runs at once, as in Addressables.
        internal void AddCompleted(Delegate key, Action action)
        {
            if (_done)
            {
                action();
            }
            else
            {
                _completed.Add((key, action));
            }
        }

        internal void RemoveCompleted(Delegate key)
        {
            _completed.RemoveAll(c => c.key == key);
        }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        internal OperationState _op;

        internal AsyncOperationHandle(OperationState op)
        {
            _op = op;
        }

        /// <summary>
        /// A handle with no operation gives false, None or null from these properties in this stub,
        /// unlike Addressables, which throws on an invalid handle.
        /// </summary>
        public bool IsDone
        {
            get { return _op != null && _op._done; }
        }

        public AsyncOperationStatus Status
        {
            get { return _op?._status ?? AsyncOperationStatus.None; }
        }

        public object Result
        {
            get { return _op?._result; }
        }

        public Exception OperationException
        {
            get { return _op?._exception; }
        }

        /// <summary>
        /// This stub reports only 0 until the end and 1 after, unlike Addressables, which reports
        /// progress in between.
        /// </summary>
        public float PercentComplete
        {
            get { return IsDone ? 1f : 0f; }
        }

        public Task<object> Task
        {
            get { return _op.Task; }
        }

        public event Action<AsyncOperationHandle> Completed
        {
            add
            {
                AsyncOperationHandle self = this;
                _op.AddCompleted(value, () => value(self));
            }
            remove { _op?.RemoveCompleted(value); }
        }

        public bool IsValid()
        {
            return _op != null && !_op._released;
        }

        object IEnumerator.Current
        {
            get { return null; }
        }

        bool IEnumerator.MoveNext()
        {
            return !IsDone;
        }

        void IEnumerator.Reset()
        {
        }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal OperationState _op;

        internal AsyncOperationHandle(OperationState op)
        {
            _op = op;
        }

        public bool IsDone
        {
            get { return _op != null && _op._done; }
        }

        public AsyncOperationStatus Status
        {
            get { return _op?._status ?? AsyncOperationStatus.None; }
        }

        public TObject Result
        {
            get { return _op?._result is TObject result ? result : default; }
        }

        public Exception OperationException
        {
            get { return _op?._exception; }
        }

        /// <summary>
        /// This stub reports only 0 until the end and 1 after, unlike Addressables, which reports
        /// progress in between.
        /// </summary>
        public float PercentComplete
        {
            get { return IsDone ? 1f : 0f; }
        }

        // Like Addressables' Task: ends with the result, or with default when the operation failed.
        public Task<TObject> Task
        {
            get { return _op.Task.ContinueWith(t => t.Result is TObject result ? result : default, TaskContinuationOptions.ExecuteSynchronously); }
        }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                AsyncOperationHandle<TObject> self = this;
                _op.AddCompleted(value, () => value(self));
            }
            remove { _op?.RemoveCompleted(value); }
        }

        public bool IsValid()
        {
            return _op != null && !_op._released;
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle)
        {
            return new AsyncOperationHandle(handle._op);
        }

        object IEnumerator.Current
        {
            get { return null; }
        }

        bool IEnumerator.MoveNext()
        {
            return !IsDone;
        }

        void IEnumerator.Reset()
        {
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    /// <summary>
    /// This stub has only these three members, unlike Addressables, whose location also has
    /// ProviderId, Dependencies, HasDependencies and Data.
    /// </summary>
    public interface IResourceLocation
    {
        string InternalId { get; }
        string PrimaryKey { get; }
        Type ResourceType { get; }
    }

    // One catalog entry: its address (PrimaryKey), its file under Assets/Addressables (InternalId), its labels.
    internal sealed class ResourceLocation : IResourceLocation
    {
        internal ResourceLocation(string key, string internalId, Type type, IEnumerable<string> labels)
        {
            PrimaryKey = key;
            InternalId = internalId;
            ResourceType = type;
            Labels = labels?.ToList() ?? new List<string>();
        }

        public string InternalId { get; }
        public string PrimaryKey { get; }
        public Type ResourceType { get; }
        internal List<string> Labels { get; }

        public override string ToString()
        {
            return PrimaryKey;
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        public SceneManagement.Scene Scene { get; internal set; }
    }
}
