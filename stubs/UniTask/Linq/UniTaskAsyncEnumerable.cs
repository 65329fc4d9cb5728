// Stand-in for UniTask (Cysharp.Threading.Tasks.Linq): async sequences on the frame loop (EveryUpdate, Where, ForEachAwaitAsync).
using System;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    public readonly struct AsyncUnit
    {
    }

    public interface IUniTaskAsyncEnumerable<out T>
    {
        IUniTaskAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Unlike UniTask's enumerator, this interface has no DisposeAsync, so ForEachAwaitAsync here
    /// never disposes the enumerator.
    /// </summary>
    public interface IUniTaskAsyncEnumerator<out T>
    {
        T Current { get; }

        UniTask<bool> MoveNextAsync();
    }
}

namespace Cysharp.Threading.Tasks.Linq
{
    public static class UniTaskAsyncEnumerable
    {
        /// <summary>One item per frame; the sequence ends when the enumeration's token is canceled.</summary>
        public static IUniTaskAsyncEnumerable<AsyncUnit> EveryUpdate(PlayerLoopTiming updateTiming = PlayerLoopTiming.Update, bool cancelImmediately = false)
        {
            // Both arguments are ignored in this stub: each item waits on UniTask.Yield at Update,
            // and a canceled token is seen only at the next check. UniTask uses the given timing
            // and, with cancelImmediately, ends at once.
            return new EveryUpdateSequence();
        }

        public static IUniTaskAsyncEnumerable<TSource> Where<TSource>(this IUniTaskAsyncEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            return new WhereSequence<TSource>(source, predicate, null);
        }

        public static async UniTask ForEachAwaitAsync<TSource>(this IUniTaskAsyncEnumerable<TSource> source, Func<TSource, UniTask> action,
            CancellationToken cancellationToken = default)
        {
            var enumerator = source.GetAsyncEnumerator(cancellationToken);
            while (await enumerator.MoveNextAsync())
                await action(enumerator.Current);
        }

        private sealed class EveryUpdateSequence : IUniTaskAsyncEnumerable<AsyncUnit>, IUniTaskAsyncEnumerator<AsyncUnit>
        {
            private CancellationToken _cancellationToken;

            public AsyncUnit Current => default;

            public IUniTaskAsyncEnumerator<AsyncUnit> GetAsyncEnumerator(CancellationToken cancellationToken = default)
            {
                return new EveryUpdateSequence { _cancellationToken = cancellationToken };
            }

            public async UniTask<bool> MoveNextAsync()
            {
                if (_cancellationToken.IsCancellationRequested)
                    return false;
                await UniTask.Yield();
                return !_cancellationToken.IsCancellationRequested;
            }
        }

        private sealed class WhereSequence<T> : IUniTaskAsyncEnumerable<T>, IUniTaskAsyncEnumerator<T>
        {
            private readonly IUniTaskAsyncEnumerable<T> _source;
            private readonly Func<T, bool> _predicate;
            private readonly IUniTaskAsyncEnumerator<T> _enumerator;

            internal WhereSequence(IUniTaskAsyncEnumerable<T> source, Func<T, bool> predicate, IUniTaskAsyncEnumerator<T> enumerator)
            {
                _source = source;
                _predicate = predicate;
                _enumerator = enumerator;
            }

            public T Current { get; private set; }

            public IUniTaskAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default)
            {
                return new WhereSequence<T>(_source, _predicate, _source.GetAsyncEnumerator(cancellationToken));
            }

            public async UniTask<bool> MoveNextAsync()
            {
                while (await _enumerator.MoveNextAsync())
                {
                    if (_predicate(_enumerator.Current))
                    {
                        Current = _enumerator.Current;
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
