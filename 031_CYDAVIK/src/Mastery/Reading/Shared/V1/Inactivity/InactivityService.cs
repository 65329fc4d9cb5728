/*
 * Runs an ordered list of inactivity prompts from the update loop. RestartTimer arms the first
 * prompt; on each update, delta time is added until the armed prompt's delay is reached, and then
 * its callback is invoked. No time is counted while paused or while the callback's promise is
 * pending. A repeating prompt fires again after the same delay; otherwise the next prompt is
 * armed, and after the last prompt the timer cancels itself.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using System;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Inactivity
{
    public class InactivityService : IInactivityService
    {
        [Inject] private UpdateLoop.IUpdateService _updateService;
        [Inject] private ILogService _logService;
        [Inject] private IReadingActivityService _activityService;

        /// <summary>
        /// Prompts in the order they were added; _nextPromptIndex points into this list.
        /// </summary>
        private List<InactivityPrompt> _prompts = new ();
        private bool _isActive;
        /// <summary>
        /// The sum of the delays of every prompt armed so far, not the measured time;
        /// InactivityTimer reports it multiplied by 1000.
        /// </summary>
        private float _totalInactiveTimeElapsed;
        /// <summary>
        /// Time counted since the current prompt was armed or last fired.
        /// </summary>
        private float _inactivityTimer;
        private int _nextPromptIndex;
        private IPromise _currentPrompt;
        private InactivityPrompt _nextPrompt;
 
        public long InactivityTimer => (long)(_totalInactiveTimeElapsed * 1000);
        /// <summary>
        /// One-based index of the armed prompt. After the last prompt fires, CancelTimer resets the
        /// index, so this reads 1 again.
        /// </summary>
        public int InactivityLevel => _nextPromptIndex + 1;

        public void AddPrompt(float timeAfterPreviousPrompt, bool shouldRepeat, Func<IPromise> callback)
        {
            // A delay within 0.01 of zero only logs a warning; the prompt is still added.
            if (MathUtilities.IsApproximately(timeAfterPreviousPrompt, 0f, 0.01f))
            {
                _logService.Warn("Inactivity prompt added almost immediately at the same time as previous prompt, with a gap of " + timeAfterPreviousPrompt);
            }
            // A null callback is reported and the prompt is not added.
            if (callback is null)
            {
                string message = "Inactivity prompt cannot be added with a null callback.";
                _logService.Fatal(message);
                _activityService.ReportError(ErrorSeverity.ERROR, message);
                return;
            }

            var prompt = new InactivityPrompt(timeAfterPreviousPrompt, shouldRepeat, callback);
            _prompts.Add(prompt);
        }

        /// <summary>
        /// With no prompts, this only marks the service active and subscribes nothing to the update
        /// loop.
        /// </summary>
        public void RestartTimer()
        {
            _nextPromptIndex = 0;
            _inactivityTimer = 0;
            _isActive = true;

            if (_prompts.Count > 0)
            {
                _nextPrompt = _prompts[_nextPromptIndex];
                // _totalInactiveTimeElapsed is not reset here. For example, with a first delay of
                // 10, calling RestartTimer twice without CancelTimer makes it 20 and
                // InactivityTimer 20000.
                _totalInactiveTimeElapsed += _nextPrompt.TimeAfterPreviousPrompt;
                // Unsubscribing first keeps at most one subscription, however many times
                // RestartTimer is called.
                _updateService.OnUpdate -= UpdateTimerAsync;
                _updateService.OnUpdate += UpdateTimerAsync;
            }
        }

        public void CancelTimer()
        {
            _updateService.OnUpdate -= UpdateTimerAsync;

            // A prompt promise that is still running is asked to cancel before the state is reset.
            if (_currentPrompt is not null)
            {
                _currentPrompt.RequestCancel();
                _currentPrompt = null;
            }
            _nextPrompt = null;
            _totalInactiveTimeElapsed = 0;
            _isActive = false;
            _inactivityTimer = 0;
            _nextPromptIndex = 0;
        }

        /// <summary>
        /// Resuming subscribes again only when a prompt is armed, so after CancelTimer,
        /// PauseTimer(false) sets _isActive but no updates arrive.
        /// </summary>
        public void PauseTimer(bool toPause)
        {
            _updateService.OnUpdate -= UpdateTimerAsync;
            
            if (!toPause && _nextPrompt is not null)
            {
                _updateService.OnUpdate += UpdateTimerAsync;
            }
            _isActive = !toPause;
        }

        private void UpdateTimerAsync(float deltaTime)
        {
            // While paused, or while the last callback's promise is pending, no time is counted.
            if (!_isActive || (_currentPrompt is not null && _currentPrompt.State == PromiseState.Pending))
            {
                return;
            }

            _inactivityTimer += deltaTime;
            if (_inactivityTimer < _nextPrompt.TimeAfterPreviousPrompt)
            {
                return;
            }
            // The returned promise is kept so that later updates wait for it to settle.
            _currentPrompt = _nextPrompt.Callback.Invoke();


            // A repeating prompt never advances the index, so any prompts added after it never
            // fire.
            if (_nextPrompt.ShouldRepeat)
            {
                _totalInactiveTimeElapsed += _nextPrompt.TimeAfterPreviousPrompt;
                _inactivityTimer = 0;
            }
            else if (_nextPromptIndex < _prompts.Count - 1)
            {
                _nextPromptIndex++;
                _nextPrompt = _prompts[_nextPromptIndex];
                _totalInactiveTimeElapsed += _nextPrompt.TimeAfterPreviousPrompt;
                _inactivityTimer = 0;
            }
            else
            {
                // CancelTimer would request cancellation of the promise that the final callback
                // just returned. The promise is set aside and restored afterwards, so it keeps
                // running and a later RestartTimer still waits for it.
                IPromise lastPrompt = _currentPrompt;
                _currentPrompt = null;
                CancelTimer();
                _currentPrompt = lastPrompt;
            }
        }

        /// <summary>
        /// After Dispose, _prompts is null, so AddPrompt and RestartTimer throw.
        /// </summary>
        public void Dispose()
        {
            CancelTimer();

            _prompts.Clear();
            _prompts = null;
        }
    }
}
