/*
 * Holds the ids and context attached to every event. Device id, source and version are fixed at
 * construction, and the session id changes on each AnalyticsClient.Start. Member id, user id and
 * context values can change at any time. Its setters are internal, so outside the assembly these
 * values change only through AnalyticsClient.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Core.Analytics.Client.App;
using CYDAVIK.Core.Analytics.Client.Device;

namespace CYDAVIK.Core.Analytics.Client.User
{
    public class SessionInfoProvider
    {
        public string DeviceId { get; private set; }
        /// <summary>
        /// Null until SetNewSession runs, which AnalyticsClient does in Start.
        /// </summary>
        public string SessionId { get; private set; }

        public string MemberId { get; private set; }
        public string UserId { get; private set; }

        public string Source { get; private set; }
        public string SourceVersion { get; private set; }

        public Dictionary<string, object> ClientContext { get; private set; } = new Dictionary<string, object>();

        public SessionInfoProvider(IDeviceInfoProvider deviceInfoProvider, IAppInfoProvider appInfoProvider)
        {
            DeviceId = deviceInfoProvider.GetDeviceId();

            Source = appInfoProvider.GetPackageName();
            SourceVersion = appInfoProvider.GetVersionName();
        }

        internal void SetNewSession()
        {
            SessionId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// A repeated key overwrites the earlier value.
        /// </summary>
        internal void SetContextValue(string key, object value)
        {
            ClientContext[key] = value;
        }

        internal void SetSessionInfo(string memberId = "", string userId = "")
        {
            MemberId = memberId;
            UserId = userId;
        }
    }
}
