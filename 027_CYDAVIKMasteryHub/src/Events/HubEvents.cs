using System;

namespace CYDAVIK.MasteryHub.Events
{
    /// <summary>
    /// Contains all of the event instances for the Mastery Hub
    /// </summary>
    public class HubEvents : IDisposable
    {
        /// <summary>
        /// The event that gets triggered when the user enters the mastery hub.
        /// </summary>
        public HubEnterEvent HubEnterEvent { get; private set; }
        
        /// <summary>
        /// The event that gets triggered when the user exits the mastery hub.
        /// </summary>
        public HubExitEvent HubExitEvent { get; private set; }

        /// <summary>
        /// Internal, so outside this assembly only the container creates it.
        /// </summary>
        internal HubEvents(HubEnterEvent hubEnterEvent, HubExitEvent hubExitEvent)
        {
            HubEnterEvent = hubEnterEvent;
            HubExitEvent = hubExitEvent;
        }

        /// <summary>
        /// Disposes both events and clears the references, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            HubEnterEvent?.Dispose();
            HubEnterEvent = null;

            HubExitEvent?.Dispose();
            HubExitEvent = null;
        }
    }
}
