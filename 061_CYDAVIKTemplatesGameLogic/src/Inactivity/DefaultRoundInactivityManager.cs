/*
 * Tracks inactivity during a round. A repeating PlayerLoopTimer fires the inactivity callback
 * after the delays in _triggerTimes, while an end-of-frame polling loop watches touches and the
 * left mouse button and resets the sequence. Init must run before Start so that a callback is set.
 * Start turns on polling and the timer; Stop cancels the timer, the token of the last callback and
 * the polling; Dispose also clears the callback. While a press is held no timer runs, and on
 * release a fresh timer starts again from the first delay.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CYDAVIK.TemplatesGameLogic.Interfaces;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.TemplatesGameLogic.Inactivity
{
    /// <summary>
    /// The default round inactivity manager. Uses a timer with 3 different thresholds
    /// and an action that's triggered when reached, refreshing the timer.
    /// </summary>
    public class DefaultRoundInactivityManager : IRoundInactivityManager
    {
        /// <summary>
        /// Delays in seconds, each counted from the previous trigger and not from Start, so
        /// continuous inactivity fires triggers at 10 s, 60 s and 120 s.
        /// </summary>
        private List<int> _triggerTimes = new() { 10, 50, 60 };

        private bool _isManagerActive = false;
        /// <summary>
        /// _isInteracting records whether a press was seen on the last poll.
        /// _repeatLastInactivityAction keeps repeating the final 60-second delay instead of
        /// stopping after it.
        /// </summary>
        private bool _isInteracting = false, _repeatLastInactivityAction = false;

        private float _currentTimer;
        /// <summary>
        /// Index into _triggerTimes of the delay that is currently being waited on.
        /// </summary>
        private int _triggerIndex = 0;

        private InactivityAction _inactivityActionCallback;

        private PlayerLoopTimer _timer;
        private CancellationTokenSource _inactivityTimerCancellationTokenSource, _inactivityCancellationTokenSource, _inputPollCancellationTokenSource;

        public void Init(List<InactivityAction> callbacks, bool repeatLast = false)
        {
            // The list must hold at least one entry, or indexing throws; only the first callback
            // is kept.
            _inactivityActionCallback = callbacks[0];
            _repeatLastInactivityAction = repeatLast;
        }

        public void Dispose()
        {
            _inactivityActionCallback = null;
            Stop();
            _timer = null;
        }

        public void Start()
        {
            // This guard stops a second Start from creating a second polling loop and timer while
            // the manager is active.
            if (_isManagerActive) return;

            _triggerIndex = 0;
            _isInteracting = false;

            // The loop is started before the timer, but it ignores input until _isManagerActive is
            // set at the end of Start.
            StartInputPolling();

            SetupTimer();

            _timer.Restart();

            _isManagerActive = true;
        }

        #region Private interface

        public void Stop()
        {
            CancelInactivityTimer();
            CancelInactivityCallback();
            CancelInputPolling();

            _isManagerActive = false;
        }

        private void StartInputPolling()
        {
            _inputPollCancellationTokenSource = new CancellationTokenSource();
            PollForTouches(_inputPollCancellationTokenSource.Token).Forget();
        }

        private void SetupTimer()
        {
            _currentTimer = 0.0f;
            _inactivityTimerCancellationTokenSource = new CancellationTokenSource();
            // The timer is periodic and measured in DeltaTime. Each trigger either restarts it
            // with the next delay or stops it. Its token ties it to
            // _inactivityTimerCancellationTokenSource, so CancelInactivityTimer can end it.
            _timer = PlayerLoopTimer.Create(TimeSpan.FromSeconds(_triggerTimes[_triggerIndex]), true, DelayType.DeltaTime, PlayerLoopTiming.Update,
                _inactivityTimerCancellationTokenSource.Token, OnInactivityTrigger, null);
        }

        private void CancelInactivityTimer()
        {
            //Cancels our task
            if (_inactivityTimerCancellationTokenSource != null)
            {
                _inactivityTimerCancellationTokenSource.Cancel();
                _inactivityTimerCancellationTokenSource.Dispose();
                _inactivityTimerCancellationTokenSource = null;
            }

            _timer?.Stop();
        }

        private void CancelInactivityCallback()
        {
            //Cancels our task
            if (_inactivityCancellationTokenSource != null)
            {
                _inactivityCancellationTokenSource.Cancel();
                _inactivityCancellationTokenSource.Dispose();
                _inactivityCancellationTokenSource = null;
            }
        }

        private void CancelInputPolling()
        {
            if (_inputPollCancellationTokenSource != null)
            {
                _inputPollCancellationTokenSource.Cancel();
                _inputPollCancellationTokenSource.Dispose();
                _inputPollCancellationTokenSource = null;
            }
        }

        private void OnInactivityTrigger(object o)
        {
            // A new source for each trigger lets OnInteract or Stop cancel a callback that is
            // still running.
            _inactivityCancellationTokenSource = new CancellationTokenSource();
            
            // The callback receives the token and an integer argument that is always 0 here.
            _inactivityActionCallback?.Invoke(_inactivityCancellationTokenSource.Token, 0);

            _triggerIndex += 1;

            // Example with {10, 50, 60}: after the third trigger _triggerIndex becomes 3, which
            // equals Count, so the code either repeats the 60-second delay or stops the timer.
            if (_triggerIndex < _triggerTimes.Count)
            {
                _timer.Restart(TimeSpan.FromSeconds((_triggerTimes[_triggerIndex])));
                return;
            }

            if (_repeatLastInactivityAction)
            {
                _triggerIndex = _triggerTimes.Count - 1;
                _timer.Restart(TimeSpan.FromSeconds((_triggerTimes[_triggerIndex])));
            }
            else
            {
                _timer.Stop();
            }
        }

        private async UniTask PollForTouches(CancellationToken cancellationToken)
        {
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The wait gives one input check per frame. Cancelling the token ends the loop by
                // throwing.
                await UniTask.WaitForEndOfFrame(cancellationToken);
                if (!_isManagerActive) continue;

                if (!_isInteracting)
                {
                    // No touch and no left button means the player is still idle, so the timer
                    // keeps running.
                    if (Input.touchCount <= 0 && !Input.GetMouseButton(0)) continue;
                    // On the first frame of a press the timers are cancelled once, and they stay
                    // off while the press lasts.
                    _isInteracting = true;
                    OnInteract();
                    continue;
                }

                // The press is still held.
                if (Input.touchCount != 0 || Input.GetMouseButton(0)) continue;
                _isInteracting = false;
                // On release a new timer is built from the first delay, because OnInteract reset
                // _triggerIndex to 0.
                SetupTimer();
                _timer.Restart();
            }
        }

        private void OnInteract()
        {
            // Stop timers
            CancelInactivityTimer();
            CancelInactivityCallback();

            // Reset everything
            _triggerIndex = 0;
        }

        #endregion
    }
}
