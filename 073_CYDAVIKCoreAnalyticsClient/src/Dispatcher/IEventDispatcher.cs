/*
 * Dispatcher contract used by AnalyticsClient: Send delivers one event with the session's ids and
 * context, Flush runs on Stop, and listeners can inspect built requests.
 */
using System;
using CYDAVIK.Core.Analytics.Client.Event;
using CYDAVIK.Core.Analytics.Client.User;

namespace CYDAVIK.Core.Analytics.Client.Dispatcher
{
    public interface IEventDispatcher
    {
        void Send<T>(T data, SessionInfoProvider sessionInfoProvider, Action onSuccess = null, Action onFailure = null) where T : struct, IEvent<T>;
        void Flush();

        event EventHandler<EventLogRequestEventArgs> OnEventLogRequest;
    }
}
