// Stand-in for UniTask (Cysharp.Threading.Tasks): awaiting a DOTween tween until it completes or is killed.
using System;
using System.Runtime.CompilerServices;
using DG.Tweening;

namespace Cysharp.Threading.Tasks
{
    public static class DOTweenAsyncExtensions
    {
        public static TweenAwaiter GetAwaiter(this Tween tween)
        {
            return new TweenAwaiter(tween);
        }

        public readonly struct TweenAwaiter : ICriticalNotifyCompletion
        {
            private readonly Tween _tween;

            public TweenAwaiter(Tween tween)
            {
                _tween = tween;
            }

            public bool IsCompleted => !_tween.active || _tween.isComplete;

            public void GetResult()
            {
            }

            public void OnCompleted(Action continuation)
            {
                if (IsCompleted)
                    continuation();
                else
                    _tween.Finished += () => continuation();
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }
    }
}
