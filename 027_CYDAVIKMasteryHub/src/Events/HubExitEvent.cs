using CYDAVIK.EventsFramework;

namespace CYDAVIK.MasteryHub.Events
{
    /// <summary>
    /// Fires when the user has exited the Mastery Hub.
    /// </summary>
    public sealed class HubExitEvent : EventBase
    {
    }
}
