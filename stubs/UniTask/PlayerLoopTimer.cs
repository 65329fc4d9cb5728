// Stand-in for UniTask (Cysharp.Threading.Tasks): a restartable timer on the frame loop that calls back after an interval.
using System;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public class PlayerLoopTimer
    {
        private readonly bool _periodic;
        private readonly CancellationToken _cancellationToken;
        private readonly Action<object> _timerCallback;
        private readonly object _state;
        private TimeSpan _interval;
        private double _elapsed;
        private int _run;

        private PlayerLoopTimer(TimeSpan interval, bool periodic, CancellationToken cancellationToken, Action<object> timerCallback, object state)
        {
            _interval = interval;
            _periodic = periodic;
            _cancellationToken = cancellationToken;
            _timerCallback = timerCallback;
            _state = state;
        }

        /// <summary>A stopped timer counting scaled frame time; Restart starts it.</summary>
        public static PlayerLoopTimer Create(TimeSpan interval, bool periodic, DelayType delayType, PlayerLoopTiming playerLoopTiming,
            CancellationToken cancellationToken, Action<object> timerCallback, object state)
        {
            // delayType and playerLoopTiming are ignored in this stub, which always counts
            // Time.deltaTime at Update; UniTask picks the clock by DelayType and the loop stage by
            // playerLoopTiming.
            return new PlayerLoopTimer(interval, periodic, cancellationToken, timerCallback, state);
        }

        public void Restart()
        {
            _elapsed = 0;
            var run = ++_run;
            FrameLoop.Add(() => Tick(run));
        }

        public void Restart(TimeSpan interval)
        {
            _interval = interval;
            Restart();
        }

        public void Stop()
        {
            _run++;
        }

        private bool Tick(int run)
        {
            if (run != _run || _cancellationToken.IsCancellationRequested)
                return false;
            _elapsed += Time.deltaTime;
            if (_elapsed < _interval.TotalSeconds)
                return true;
            _elapsed = 0;
            _timerCallback(_state);
            return _periodic && run == _run;
        }
    }
}
