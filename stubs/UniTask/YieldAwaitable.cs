// Stand-in for UniTask (Cysharp.Threading.Tasks): what UniTask.Yield() and UniTask.WaitForEndOfFrame() return.
using System;
using System.Runtime.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    public readonly struct YieldAwaitable
    {
        private readonly bool _endOfFrame;

        internal YieldAwaitable(bool endOfFrame)
        {
            _endOfFrame = endOfFrame;
        }

        public Awaiter GetAwaiter()
        {
            return new Awaiter(_endOfFrame);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly bool _endOfFrame;

            internal Awaiter(bool endOfFrame)
            {
                _endOfFrame = endOfFrame;
            }

            public bool IsCompleted => false;

            public void GetResult()
            {
            }

            public void OnCompleted(Action continuation)
            {
                FrameLoop.Add(() =>
                {
                    continuation();
                    return false;
                }, _endOfFrame);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }
    }
}
