using System;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Inactivity {
    /// <summary>
    /// Registers three inactivity prompts on the shared InactivityService, each routed through one
    /// private handler that pauses the timer while a caller-supplied feedback promise runs.
    /// SetupFeedbackCallback must be called before any prompt fires, because the handler invokes
    /// whatever delegate it last stored.
    /// </summary>
    internal class WordBirdInactivityService : InactivityService, IWordBirdInactivityService {
        private bool _setup;
        private Func<IPromise> _inactivityCallback;
        
        /// <summary>
        /// Repeated calls keep the first three prompts and only swap the feedback delegate and
        /// restart the timer, so prompts never pile up.
        /// </summary>
        public void SetupFeedbackCallback(Func<IPromise> inactivityCallback) {
            // Only add these callbacks once
            if (!_setup) {
                _setup = true;
                AddPrompt(10f, false, InactivityCallback);
                AddPrompt(20f, false, InactivityCallback);
                AddPrompt(30f, true, InactivityCallback);
            }

            _inactivityCallback = inactivityCallback;
            RestartTimer();
        }

        /// <summary>
        /// Returns an already resolved promise, so the service does not wait for the feedback; the
        /// timer is unpaused only when the feedback promise resolves.
        /// </summary>
        private IPromise InactivityCallback() {
            PauseTimer(true);
            
            _inactivityCallback().Then(() => {
                PauseTimer(false);
            });

            return Promise.Resolved();
        }
    }
}
