/*
 * Sends analytics events from a Unity app. The constructor picks app and device providers, using
 * the default ones when none are passed. It builds a SessionInfoProvider from them and creates a
 * persistent GameObject that carries a LifecycleHelper. Start must run before LogEvent, because it
 * opens a session id and records member and user ids. Each logged event goes to the dispatcher
 * together with that shared SessionInfoProvider, and Stop flushes the dispatcher and clears the
 * running flag.
 */
using CYDAVIK.Core.Analytics.Client.App;
using CYDAVIK.Core.Analytics.Client.Device;
using CYDAVIK.Core.Analytics.Client.Dispatcher;
using CYDAVIK.Core.Analytics.Client.Event;
using CYDAVIK.Core.Analytics.Client.User;
using CYDAVIK.Core.Analytics.Client.Unity;
using CYDAVIK.Core.ServiceClient;
using System;
using UnityEngine;

namespace CYDAVIK.Core.Analytics.Client
{
    /// <summary>
    /// Thrown by LogEvent while the client is not running, that is before Start or after Stop.
    /// </summary>
    public class TrackerNotStartedException : Exception
    {
        public override string Message => "Must call Start() method first.";
    }

    public sealed class AnalyticsClient
    {
        private bool _started = false;

        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IAppInfoProvider _appInfoProvider;
        public readonly SessionInfoProvider SessionInfoProvider;
        
        private GameObject _helperGameObject;
        private LifecycleHelper _lifecycleHelper;
        public readonly IEventDispatcher Dispatcher;
        
        public LifecycleHelper LifecycleHelper { get; private set; }
        public IAppInfoProvider DefaultAppInfoProvider { get; private set; }
        public IDeviceInfoProvider DefaultDeviceInfoProvider { get; private set; }
        public bool IsRunning => _started;

        public AnalyticsClient(IEventDispatcher eventDispatcher, IDeviceInfoProvider deviceInfoProvider = null, IAppInfoProvider appInfoProvider = null)
        {
            Dispatcher = eventDispatcher;
            DefaultAppInfoProvider = appInfoProvider ?? new DefaultAppInfoProvider();
            DefaultDeviceInfoProvider = deviceInfoProvider ?? new DefaultDeviceInfoProvider();

            SessionInfoProvider = new SessionInfoProvider(DefaultDeviceInfoProvider, DefaultAppInfoProvider);

            // DontDestroyOnLoad keeps the helper alive across scene loads, so its lifecycle
            // callbacks keep firing for the whole app run.
            _helperGameObject = CreateHelperGameObject();
            ConnectToLifecycleHelper(_helperGameObject);
        }

        /// <summary>
        /// If the client is collected while still running, Stop is called so that the dispatcher
        /// still gets a Flush.
        /// </summary>
        ~AnalyticsClient()
        {
            if (_started)
            {
                Stop();
            }
        }

        /// <summary>
        /// Each call makes a new session id and overwrites the member and user ids; omitted ids
        /// become empty strings.
        /// </summary>
        public void Start(string memberId = "", string userId = "")
        {
            _started = true;
            SessionInfoProvider.SetNewSession();
            SessionInfoProvider.SetSessionInfo(memberId, userId);
        }

        private GameObject CreateHelperGameObject()
        {
            var go = new GameObject("analytics-client://Analytics_AppStateWatcher");
            UnityEngine.Object.DontDestroyOnLoad(go);
            return go;
        }

        private void ConnectToLifecycleHelper(GameObject go)
        {
            LifecycleHelper = go.AddComponent<LifecycleHelper>();
        }

        public void Stop()
        {
            Dispatcher.Flush();
            _started = false;
        }

        public void LogEvent<T>(T eventData) where T : struct, IEvent<T>
        {
            if (!_started)
            {
                throw new TrackerNotStartedException();
            }

            Dispatcher.Send(eventData, SessionInfoProvider);
        }

        /// <summary>
        /// Works whether or not the client is running; the new ids apply to events sent afterwards.
        /// </summary>
        public void SetUserInfo(string memberId, string userId = "")
        {
            SessionInfoProvider.SetSessionInfo(memberId, userId);
        }

        /// <summary>
        /// Values set here are merged into the client context of every later event, and setting the
        /// same key again replaces the value.
        /// </summary>
        public void SetContextValue(string key, object value)
        {
            SessionInfoProvider.SetContextValue(key, value);
        }
    }
}
