// Stand-in for UniTask (Cysharp.Threading.Tasks): a UniTask completed by hand.
using System;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    public class UniTaskCompletionSource
    {
        private readonly UniTaskPromise _promise = new UniTaskPromise();

        public UniTask Task => new UniTask(_promise);

        public bool TrySetResult()
        {
            return _promise.TrySetResult();
        }

        public bool TrySetException(Exception exception)
        {
            return _promise.TrySetException(exception);
        }

        public bool TrySetCanceled(CancellationToken cancellationToken = default)
        {
            return _promise.TrySetCanceled(cancellationToken);
        }
    }
}
