/*
 * Counts down from a set number of seconds using realtimeSinceStartup, so Time.timeScale does not
 * affect it. It reports the remaining time on each loop and raises finished or cancelled events.
 * Initialize must run before StartTimer: it copies the source's token, and the default token never
 * signals, so otherwise CancelTimer could not stop the loop.
 */
using UnityEngine;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class Timer
    {
        #region Timer Events
        public Action OnTimerStarted;
        public Action<float> OnTimeChanged;
        public Action OnTimerFinished;
        public Action OnTimerCanceled;
        #endregion

        #region Private Variables
        private CancellationTokenSource _source = new CancellationTokenSource();
        private CancellationToken _token;
        private float _startTime;
        private float _currentTime;
        private bool _isPaused;
        #endregion

        #region Public Methods
        public void Initialize()
        {
            _token = _source.Token;
        }

        public void SetTimer(float seconds)
        {
            _startTime = seconds;
        }

        public async Task StartTimer()
        {
            OnTimerStarted?.Invoke();

            // Set local variables
            _isPaused = false;
            _currentTime = _startTime;
            float timeoflastLoop = UnityEngine.Time.realtimeSinceStartup;

            while (!_token.IsCancellationRequested)
            {
                // Delta is measured on every loop, paused or not, so time spent paused is never
                // subtracted after resuming.
                float deltaTime = UnityEngine.Time.realtimeSinceStartup - timeoflastLoop;
                timeoflastLoop = UnityEngine.Time.realtimeSinceStartup;

                if (!_isPaused)
                {
                    // For example, from 3 s with loops 0.016 s apart, it reports 2.984, 2.968 and
                    // so on; the last value reported can be slightly below zero.
                    float time = _currentTime -= deltaTime;
                    OnTimeChanged?.Invoke(time);

                    if (time <= 0)
                    {
                        _currentTime = 0;
                        break;
                    }
                }

                await System.Threading.Tasks.Task.Yield();
            }

            // A cancelled run skips OnTimerFinished; CancelTimer raises OnTimerCanceled instead.
            if (!_token.IsCancellationRequested)
            {
                OnTimerFinished?.Invoke();
            }
        }

        public void PauseTimer()
        {
            _isPaused = true;
        }

        public void ResumeTimer()
        {
            _isPaused = false;
        }


        public void CancelTimer()
        {
            // The source is never replaced, so after this call every later StartTimer exits
            // without counting.
            _source.Cancel();
            OnTimerCanceled?.Invoke();
        }
        #endregion
    }
}
