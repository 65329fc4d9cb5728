using CYDAVIK.EventsFramework;

namespace CYDAVIK.MasteryHub.Events
{
    /// <summary>
    /// Fires when the user has entered the Mastery Hub.
    /// </summary>
    public sealed class HubEnterEvent : EventBase
    {
    }
}
