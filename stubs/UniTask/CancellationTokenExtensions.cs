// Stand-in for UniTask (Cysharp.Threading.Tasks): awaiting a CancellationToken until it is canceled.
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    public static class CancellationTokenExtensions
    {
        public static CancellationTokenAwaitable WaitUntilCanceled(this CancellationToken cancellationToken)
        {
            return new CancellationTokenAwaitable(cancellationToken);
        }
    }

    public readonly struct CancellationTokenAwaitable
    {
        private readonly CancellationToken _cancellationToken;

        public CancellationTokenAwaitable(CancellationToken cancellationToken)
        {
            _cancellationToken = cancellationToken;
        }

        public Awaiter GetAwaiter()
        {
            return new Awaiter(_cancellationToken);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly CancellationToken _cancellationToken;

            public Awaiter(CancellationToken cancellationToken)
            {
                _cancellationToken = cancellationToken;
            }

            /// <summary>A token that can never be canceled counts as done, so the await does not hang.</summary>
            public bool IsCompleted => !_cancellationToken.CanBeCanceled || _cancellationToken.IsCancellationRequested;

            public void GetResult()
            {
            }

            public void OnCompleted(Action continuation)
            {
                _cancellationToken.Register(continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }
    }
}
