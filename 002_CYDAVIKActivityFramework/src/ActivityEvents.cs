/*
 * Holds the pause, start, cancel and end event objects as one unit, which ActivityState receives
 * through injection and raises from its lifecycle methods.
 */
using System;
using CYDAVIK.ApplicationEvents;

namespace CYDAVIK.ActivityFramework {
    public sealed class ActivityEvents : IDisposable {
        public PauseEvent PauseEvent { get; private set; }
        public ActivityStartEvent ActivityStartEvent { get; private set; }
        public ActivityCancelEvent ActivityCancelEvent { get; private set; }
        public ActivityEndEvent ActivityEndEvent { get; private set; }

        /// <summary>
        /// Only code in this assembly can build the holder, and the arguments are stored as given
        /// with no null checks.
        /// </summary>
        internal ActivityEvents(PauseEvent pauseEvent,
            ActivityStartEvent activityStartEvent,
            ActivityCancelEvent activityCancelEvent,
            ActivityEndEvent activityEndEvent) {
            PauseEvent = pauseEvent;
            ActivityStartEvent = activityStartEvent;
            ActivityCancelEvent = activityCancelEvent;
            ActivityEndEvent = activityEndEvent;
        }

        /// <summary>
        /// After Dispose every property is null, so events must not be raised through this holder
        /// afterwards; ActivityState's ?. checks only the holder itself, not these properties.
        /// </summary>
        public void Dispose() {
            PauseEvent = null;
            ActivityStartEvent = null;
            ActivityCancelEvent = null;
            ActivityEndEvent = null;
        }
    }
}
