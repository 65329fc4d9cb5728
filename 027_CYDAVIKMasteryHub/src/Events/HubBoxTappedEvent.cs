using CYDAVIK.EventsFramework;

namespace CYDAVIK.MasteryHub.Events
{
    /// <summary>
    /// Fires when an activity put into the hub has been tapped.
    /// </summary>
    public sealed class HubBoxTappedEvent : EventBase<string>
    {
    }
}
