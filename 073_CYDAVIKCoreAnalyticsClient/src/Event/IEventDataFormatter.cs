/*
 * Contract for turning an event struct plus session info into the object sent as event data.
 */
using CYDAVIK.Core.Analytics.Client.User;

namespace CYDAVIK.Core.Analytics.Client.Event
{
    public interface IEventDataFormatter
    {
        object GetEventData<T>(SessionInfoProvider sessionInfoProvider, T eventData) where T : struct;
    }
}
