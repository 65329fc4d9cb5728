/*
 * Turns one event into a one-element EventLogRequest and posts it through the service client to a
 * fixed URI and profile. The session ids from SessionInfoProvider are merged with its free-form
 * client context. The request is shown to OnEventLogRequest subscribers first and then sent. Any
 * exception along the way is logged to the Unity console and reported through onFailure rather
 * than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.Core.Analytics.Client.Event;
using CYDAVIK.Core.Analytics.Client.User;
using CYDAVIK.Core.ServiceClient;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Client.Dispatcher
{
    public class DefaultEventDispatcher : IEventDispatcher
    {
        private ServiceClient.ServiceClient _serviceClient;
        private string _requestUri;
        private string _profile;

        public event EventHandler<EventLogRequestEventArgs> OnEventLogRequest;

        public DefaultEventDispatcher(ServiceClient.ServiceClient serviceClient, string requestUri, string profile = "default")
        {
            _serviceClient = serviceClient;
            _requestUri = requestUri;
            _profile = profile;
        }

        /// <summary>
        /// onSuccess runs only after Request returns without throwing. onFailure runs instead when
        /// anything in the try block throws, including a subscriber of OnEventLogRequest.
        /// </summary>
        public void Send<T>(T data, SessionInfoProvider sessionInfoProvider, Action onSuccess = null, Action onFailure = null) where T : struct, IEvent<T>
        {
            try
            {
                
                var events = new List<EventLogRequest.Event>();
                var sessionInfo = new Dictionary<string, object>()
                {
                    { "session_id", sessionInfoProvider.SessionId },
                    { "device_id", sessionInfoProvider.DeviceId },
                    { "member_id", sessionInfoProvider.MemberId },
                    { "user_id", sessionInfoProvider.UserId },
                };
                
                // Union compares whole key-value pairs, so a context entry equal to a session pair
                // is dropped. A context key such as "user_id" with a different value gives two
                // pairs with one key, so ToDictionary throws and the send takes the failure path.
                var ClientContextCombined = sessionInfo
                    .Union(sessionInfoProvider.ClientContext)
                    .ToDictionary(k => k.Key, v => v.Value);
                
                // Timestamp is Unix epoch milliseconds taken at send time, not when the event
                // struct was built.
                events.Add(new EventLogRequest.Event()
                {
                    Type = data.EventType,
                    ClientContext = ClientContextCombined,
                    Data = data,
                    Timestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds()
                });
                
                EventLogRequest request = new EventLogRequest()
                {
                    Source = sessionInfoProvider.Source,
                    SourceVersion = sessionInfoProvider.SourceVersion,
                    DeviceId = sessionInfoProvider.DeviceId,
                    Events = events,
                };

                // Raised before the request goes out. Since EventLogRequest is a struct,
                // subscribers get a copy, though its Events list is the same instance that is
                // sent.
                OnRaiseLogRequestEvent(new EventLogRequestEventArgs(request));
                
                _serviceClient.Request<EventLogRequest>(_requestUri, request, _profile);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                onFailure?.Invoke();
                return;
            }
            
            onSuccess?.Invoke();
        }

        private void OnRaiseLogRequestEvent(EventLogRequestEventArgs e)
        {
            OnEventLogRequest?.Invoke(this, e);
        }

        public void Flush()
        {
        }
    }

    public class EventLogRequestEventArgs : EventArgs
    {
        public EventLogRequestEventArgs(EventLogRequest request)
        {
            Request = request;
        }

        public EventLogRequest Request { get; }
    }
    
}
