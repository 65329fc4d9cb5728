using CYDAVIK.EventsFramework;

namespace CYDAVIK.MasteryHub.Events
{
    /// <summary>
    /// Fires when the application loads into the Mastery Hub so that
    /// it can ping that an activity has been recommended
    /// </summary>
    public sealed class HubActivityRecommendedEvent : EventBase<string>
    {
    }
}
