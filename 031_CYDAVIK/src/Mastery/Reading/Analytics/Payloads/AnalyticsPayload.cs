/*
 * Carries the envelope sent with analytics events: six identity fields fixed at construction, plus
 * the time, packet type, events and session id that the sender fills for each send.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;

namespace CYDAVIK.Mastery.Reading.Analytics.Payloads
{
    /// <summary>
    /// Event tracking interop payload.
    /// </summary>
    public class AnalyticsPayload
    {
        public long Time { get; set; }

        public string AppName { get; private set; }
        public string Application { get; private set; }
        public string DeviceId { get; private set; }
        public string Domain { get; private set; }

        /// <summary>
        /// Serialized under the lowercase name given here rather than the property name.
        /// </summary>
        [JsonProperty("hostname")]
        public string HostName { get; private set; }
        public string Language { get; private set; }
        public string PacketType { get; set; }
        public List<IAnalyticsEvent> Payload { get; set; }
        public string UserSessionId { get; set; }

        public AnalyticsPayload
        (
            string appName,

            string application,
            string deviceId,
            string domain,
            string hostName,
            string language
        )
        {
            this.AppName = appName;

            this.Application = application;
            this.DeviceId = deviceId;
            this.Domain = domain;
            this.HostName = hostName;
            this.Language = language;
        }

        /// <summary>
        /// Copies only the six identity fields; Time stays 0, and PacketType, Payload and
        /// UserSessionId stay null until set.
        /// </summary>
        public AnalyticsPayload CloneWithDefaults()
        {
            return new AnalyticsPayload(AppName, Application, DeviceId, Domain, HostName, Language);
        }
    }
}
