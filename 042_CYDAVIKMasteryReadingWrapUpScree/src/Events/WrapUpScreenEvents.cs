/*
 * Holds the wrap-up end event so consumers can reach it, and disposes that event when this holder
 * is disposed.
 */
using System;

namespace CYDAVIK.MasteryReadingWrapUpScreen.Events
{
    public class WrapUpScreenEvents : IDisposable
    {
        public WrapUpScreenEndEvent WrapUpScreenEndEvent { get; private set; }
        
        internal WrapUpScreenEvents(WrapUpScreenEndEvent wrapUpScreenEndEvent)
        {
            WrapUpScreenEndEvent = wrapUpScreenEndEvent;
        }

        public void Dispose()
        {
            // After the first call the property is null, so a second Dispose does nothing more.
            WrapUpScreenEndEvent?.Dispose();
            WrapUpScreenEndEvent = null;
        }
    }
}
