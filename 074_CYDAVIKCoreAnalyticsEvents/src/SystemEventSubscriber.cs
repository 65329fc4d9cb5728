/*
 * Connects the analytics client's lifecycle helper to analytics events. The constructor attaches
 * one handler per lifecycle event, and each handler builds the matching event and passes it to the
 * client's LogEvent. Pause and resume map to the pause start and end events, background start and
 * end to the background events, and launch and close to their own events. The finalizer detaches
 * the same handlers. Each instance subscribes separately, so two subscribers on one client log
 * every lifecycle event twice.
 */
using CYDAVIK.Core.Analytics.Client;
using CYDAVIK.Core.Analytics.Events.General.System;
using CYDAVIK.Core.Analytics.Events.Generic.System;

namespace CYDAVIK.Core.Analytics.Events
{
    public class SystemEventSubscriber
    {
        /// <summary>
        /// Used by the handlers and the finalizer. It is assigned before any subscription, so the
        /// finalizer can read it even if a later subscription throws.
        /// </summary>
        private AnalyticsClient _analyticsClient;

        public SystemEventSubscriber(AnalyticsClient analyticsClient)
        {
            _analyticsClient = analyticsClient;

            analyticsClient.LifecycleHelper.OnAppLaunch += Launched;
            analyticsClient.LifecycleHelper.OnPause += Paused;
            analyticsClient.LifecycleHelper.OnResume += Resumed;
            analyticsClient.LifecycleHelper.OnBackgroundStart += BackgroundStart;
            analyticsClient.LifecycleHelper.OnBackgroundEnd += BackgroundEnd;
            analyticsClient.LifecycleHelper.OnAppClose += Closed;
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes this object. The null checks cover a
        /// missing client or helper, for example when the constructor threw on a null client before
        /// attaching handlers.
        /// </summary>
        ~SystemEventSubscriber()
        {
            if (_analyticsClient == null || _analyticsClient.LifecycleHelper == null)
            {
                return;
            }

            _analyticsClient.LifecycleHelper.OnAppLaunch -= Launched;
            _analyticsClient.LifecycleHelper.OnPause -= Paused;
            _analyticsClient.LifecycleHelper.OnResume -= Resumed;
            _analyticsClient.LifecycleHelper.OnBackgroundStart -= BackgroundStart;
            _analyticsClient.LifecycleHelper.OnBackgroundEnd -= BackgroundEnd;
            _analyticsClient.LifecycleHelper.OnAppClose -= Closed;
        }

        private void BackgroundStart()
        {
            _analyticsClient.LogEvent(new SystemBackgroundStartEvent());
        }

        private void BackgroundEnd()
        {
            _analyticsClient.LogEvent(new SystemBackgroundEndEvent());
        }

        /// <summary>
        /// The reason is always this one fixed text.
        /// </summary>
        private void Closed()
        {
            _analyticsClient.LogEvent(new SystemCloseEvent() { Reason = "Application closed." });
        }

        private void Launched()
        {
            // AppInfo and DeviceInfo must be non-null because SystemLaunchEvent marks them
            // JsonRequired. GeoInfo is an empty object, so its fields stay null, and DeviceInfo's
            // browser and user agent fields are not assigned here.
            _analyticsClient.LogEvent(new SystemLaunchEvent()
            {
                AppInfo = new Events.Generic.System.AppInfo()
                {
                    AppName = _analyticsClient.DefaultAppInfoProvider.GetAppTitle(),
                    AppStore = _analyticsClient.DefaultAppInfoProvider.GetStoreName(),
                    AppVersion = _analyticsClient.DefaultAppInfoProvider.GetVersionName(),
                    UnityVersion = _analyticsClient.DefaultAppInfoProvider.GetUnityVersion()
                },
                GeoInfo = new Events.Generic.System.GeoInfo(),
                DeviceInfo = new Events.Generic.System.DeviceInfo()
                {
                    DeviceType = _analyticsClient.DefaultDeviceInfoProvider.GetDeviceType(),
                    DeviceModel = _analyticsClient.DefaultDeviceInfoProvider.GetDeviceModel(),
                    DeviceUUID = _analyticsClient.DefaultDeviceInfoProvider.GetDeviceId(),
                    DeviceName = _analyticsClient.DefaultDeviceInfoProvider.GetDeviceName(),
                    OperatingSystem = _analyticsClient.DefaultDeviceInfoProvider.GetOSName(),
                    OperatingSystemFamily = _analyticsClient.DefaultDeviceInfoProvider.GetDeviceOSFamily(),
                    ProcessorCount = _analyticsClient.DefaultDeviceInfoProvider.GetProcessorCount(),
                    ProcessorType = _analyticsClient.DefaultDeviceInfoProvider.GetProcessorType(),
                    SystemMemory = _analyticsClient.DefaultDeviceInfoProvider.GetSystemMemory(),
                    Resolution = _analyticsClient.DefaultDeviceInfoProvider.GetCurrentResolution(),
                    ConnectionType = _analyticsClient.DefaultDeviceInfoProvider.GetConnectionType(),
                }
            });
        }

        private void Resumed()
        {
            _analyticsClient.LogEvent(new SystemPauseEndEvent());
        }

        private void Paused()
        {
            _analyticsClient.LogEvent(new SystemPauseStartEvent());
        }
    }
}
