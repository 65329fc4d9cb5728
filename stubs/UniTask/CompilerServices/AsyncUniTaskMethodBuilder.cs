// Stand-in for UniTask (Cysharp.Threading.Tasks): the builders behind `async UniTask` and `async UniTask<T>`.
using System;
using System.Runtime.CompilerServices;

namespace Cysharp.Threading.Tasks.CompilerServices
{
    public struct AsyncUniTaskMethodBuilder
    {
        private UniTaskPromise _promise;
        private Action _moveNext;
        private bool _done;

        public static AsyncUniTaskMethodBuilder Create()
        {
            return default;
        }

        public UniTask Task => _promise == null && _done ? UniTask.CompletedTask : new UniTask(_promise ??= new UniTaskPromise());

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult()
        {
            if (_promise == null)
                _done = true;
            else
                _promise.TrySetResult();
        }

        public void SetException(Exception exception)
        {
            (_promise ??= new UniTaskPromise()).TrySetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise();
            // This stub allocates a new box for each async call that suspends, whereas UniTask
            // takes its state machine runner from a pool.
            awaiter.OnCompleted(StateMachineBox.MoveNextOf(ref stateMachine, ref _moveNext));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise();
            awaiter.UnsafeOnCompleted(StateMachineBox.MoveNextOf(ref stateMachine, ref _moveNext));
        }
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private UniTaskPromise<T> _promise;
        private Action _moveNext;
        private bool _done;
        private T _result;

        public static AsyncUniTaskMethodBuilder<T> Create()
        {
            return default;
        }

        public UniTask<T> Task => _promise == null && _done ? new UniTask<T>(_result) : new UniTask<T>(_promise ??= new UniTaskPromise<T>());

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult(T result)
        {
            if (_promise == null)
            {
                _result = result;
                _done = true;
            }
            else
                _promise.TrySetResult(result);
        }

        public void SetException(Exception exception)
        {
            (_promise ??= new UniTaskPromise<T>()).TrySetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise<T>();
            awaiter.OnCompleted(StateMachineBox.MoveNextOf(ref stateMachine, ref _moveNext));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise<T>();
            awaiter.UnsafeOnCompleted(StateMachineBox.MoveNextOf(ref stateMachine, ref _moveNext));
        }
    }

    /// <summary>Moves a suspended state machine to the heap once and hands out its MoveNext.</summary>
    internal static class StateMachineBox
    {
        /// <summary>
        /// The delegate is stored in the builder before the state machine (which holds the builder)
        /// is copied into the box, so later awaits inside the box reuse the same box.
        /// </summary>
        internal static Action MoveNextOf<TStateMachine>(ref TStateMachine stateMachine, ref Action moveNext)
            where TStateMachine : IAsyncStateMachine
        {
            if (moveNext == null)
            {
                var box = new Box<TStateMachine>();
                moveNext = box.MoveNext;
                box.StateMachine = stateMachine;
            }
            return moveNext;
        }

        private sealed class Box<TStateMachine> where TStateMachine : IAsyncStateMachine
        {
            internal TStateMachine StateMachine;

            internal void MoveNext()
            {
                StateMachine.MoveNext();
            }
        }
    }
}
