/*
 * Adapts a shared inactivity timer to this game by registering three idle prompts at thresholds
 * 10, 20 and 30 when it is constructed. Each prompt pauses the timer, runs the feedback delegate
 * given to Init, and logs the prompt to analytics with the current idle time. Init must run before
 * the first prompt fires, because the callback invokes OnInactivityFeedback directly.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    internal class BumperTilesInactivityService : IBumperTilesInactivityService
    {
        public int InactivityLevel => _inactivityService.InactivityLevel;

        [Inject]
        private IInactivityService _inactivityService;

        [Inject]
        private IBumperTilesLearningAnalyticsReporter _analyticsSerivce;

        public OnInactivityFeedbackDelegate OnInactivityFeedback;
        private string _targetLetter = string.Empty;

        public BumperTilesInactivityService(IInactivityService inactivityService)
        {
            _inactivityService = inactivityService;
            // All three thresholds share one callback; only the last passes true.
            _inactivityService.AddPrompt(10f, false, InactivityCallback);
            _inactivityService.AddPrompt(20f, false, InactivityCallback);
            _inactivityService.AddPrompt(30f, true, InactivityCallback);
        }

        public void Init(OnInactivityFeedbackDelegate onInactivityFeedback, string targetLetter)
        {
            OnInactivityFeedback = onInactivityFeedback;
            _targetLetter = targetLetter;
        }

        /// <summary>
        /// Returns an already resolved promise, so the inactivity service does not wait for the
        /// feedback. The timer stays paused until the feedback's own promise resolves.
        /// </summary>
        private IPromise InactivityCallback()
        {
            _inactivityService.PauseTimer(true);
            OnInactivityFeedback.Invoke().Then(() => _inactivityService.PauseTimer(false));

            // The prompt name embeds the target, so a target of "b" gives
            // "Tap_all_of_the_tiles_that_have_the_letter_b".
            _analyticsSerivce.InactivityPrompt("Tap_all_of_the_tiles_that_have_the_letter_" + _targetLetter, _inactivityService.InactivityTimer);
            return Promise.Resolved();
        }

        public void RestartTimer()
        {
            _inactivityService.RestartTimer();
        }

        public void CancelTimer()
        {
            _inactivityService.CancelTimer();
        }
    }
}
