using CYDAVIK.Core.Analytics.Client.User;

namespace CYDAVIK.Core.Analytics.Client.Event
{
    /// <summary>
    /// Places the event itself in the payload; session info goes in the client context instead,
    /// and readers of a request's events test Data for their event type.
    /// </summary>
    public class DefaultEventDataFormatter : IEventDataFormatter
    {
        public object GetEventData<T>(SessionInfoProvider sessionInfoProvider, T eventData) where T : struct
        {
            return eventData;
        }
    }
}
