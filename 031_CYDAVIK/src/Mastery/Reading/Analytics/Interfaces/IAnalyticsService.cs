/*
 * Builds analytics payloads from stored default keys and from event lists tagged with an
 * AnalyticsEventType, makes default BI payloads, and reports the local UTC time as a TimeSpan, in
 * seconds or in milliseconds.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Analytics.Payloads;

namespace CYDAVIK.Mastery.Reading.Analytics.Interfaces
{
    public interface IAnalyticsService
    {
        void SetDefaultAnalyticsKeys(AnalyticsPayload defaultAnalyticsPayload);
        AnalyticsPayload CreatePayloadWithEvents(List<IAnalyticsEvent> events, AnalyticsEventType type);
        BiAnalyticsPayload GetDefaultBiAnalyticsPayload(string curriculumid, string pageDetail);
        TimeSpan GetLocalUtcTimestamp();
        long GetLocalUtcTimestampAsSeconds();
        long GetLocalUtcTimestampAsMilliseconds();
    }
}
