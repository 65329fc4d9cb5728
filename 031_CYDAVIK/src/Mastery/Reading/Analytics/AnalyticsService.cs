/*
 * Builds analytics envelopes. Each payload is a fresh copy of the default identity fields, stamped
 * with the current Unix time in milliseconds, a packet type string, the events and the session's
 * user id. SetDefaultAnalyticsKeys must run first, or CreatePayloadWithEvents dereferences null.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.Analytics.Payloads;
using CYDAVIK.Mastery.Reading.App;
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Analytics
{
    public class AnalyticsService : IAnalyticsService
    {
        /// <summary>
        /// Wire name for each event type; a type missing from this map makes
        /// CreatePayloadWithEvents throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<AnalyticsEventType, string> _serializedEventTypes =
            new Dictionary<AnalyticsEventType, string>
            {
                { AnalyticsEventType.Hub, "hub_tracking" },
                { AnalyticsEventType.Header, "header" },
                { AnalyticsEventType.Game, "tracking" },
                { AnalyticsEventType.MetaGame, "metagame" },
            };

        [Inject] private ISessionService _sessionService;
        [Inject] private IAppSetup _appSetup;

        private AnalyticsPayload _analyticsPayloadFlyweight;

        /// <summary>
        /// This needs to be set before any payloads are created
        /// </summary>
        public void SetDefaultAnalyticsKeys (AnalyticsPayload defaultAnalyticsPayload)
        {
            _analyticsPayloadFlyweight = defaultAnalyticsPayload;
        }

        public AnalyticsPayload CreatePayloadWithEvents(List<IAnalyticsEvent> events, AnalyticsEventType type)
        {
            // Cloning leaves the stored defaults untouched, so payloads never share per-send
            // fields.
            AnalyticsPayload payload = _analyticsPayloadFlyweight.CloneWithDefaults();

            payload.Time =  GetLocalUtcTimestampAsMilliseconds();
            payload.PacketType = _serializedEventTypes[type];
            payload.Payload = events;
            payload.UserSessionId = _sessionService.UserUuid;

            return payload;
        }

        public BiAnalyticsPayload GetDefaultBiAnalyticsPayload(string curriculumid, string pageDetail)
        {
            return new BiAnalyticsPayload
            (
                _appSetup.GetTrackingCookie(),
                _appSetup.GetFormattedAppVersion(),
                curriculumid,
                pageDetail
            );
        }

        /// <summary>
        /// Elapsed time since the Unix epoch measured in UTC, so the result does not depend on the
        /// device's time zone.
        /// </summary>
        public TimeSpan GetLocalUtcTimestamp()
        {
            return DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        }

        public long GetLocalUtcTimestampAsSeconds()
        {
            return (long) GetLocalUtcTimestamp().TotalSeconds;
        }

        /// <summary>
        /// The cast truncates, so 1999.6 milliseconds past the epoch becomes 1999.
        /// </summary>
        public long GetLocalUtcTimestampAsMilliseconds()
        {
            return (long) GetLocalUtcTimestamp().TotalMilliseconds;
        }
    }
}
