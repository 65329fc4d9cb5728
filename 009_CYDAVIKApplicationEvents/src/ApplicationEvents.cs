/*
 * Groups the shutdown, focus, low-memory and pause event instances behind one injectable object
 * and disposes them together. The container builds it from the singletons bound in
 * ApplicationEventsInstaller, so consumers share those instances. The three activity events are
 * bound too but are not held here.
 */
using System;

namespace CYDAVIK.ApplicationEvents
{
    public sealed class ApplicationEvents : IDisposable
    {
        public ShutdownEvent ShutdownEvent { get; private set; }
        public FocusEvent    FocusEvent    { get; private set; }
        public LowMemoryWarningEvent LowMemoryWarningEvent { get; private set; }
        public PauseEvent PauseEvent { get; private set; }

        /// <summary>
        /// Internal, so code outside this assembly cannot construct it directly and gets it from
        /// the container instead.
        /// </summary>
        internal ApplicationEvents(ShutdownEvent shutdownEvent, FocusEvent focusEvent, LowMemoryWarningEvent lowMemoryWarningEvent, PauseEvent pauseEvent)
        {
            ShutdownEvent = shutdownEvent;
            FocusEvent = focusEvent;
            LowMemoryWarningEvent = lowMemoryWarningEvent;
            PauseEvent = pauseEvent;
        }

        public void Dispose()
        {
            // Each event is disposed and then nulled, so a second Dispose call skips it. After
            // disposal every property reads null.
            ShutdownEvent?.Dispose();
            ShutdownEvent = null;

            FocusEvent?.Dispose();
            FocusEvent = null;

            LowMemoryWarningEvent?.Dispose();
            LowMemoryWarningEvent = null;
            
            PauseEvent?.Dispose();
            PauseEvent = null;
        }
    }
}
