/*
 * An analytics event with a settable time and a read-only trigger type.
 */
using CYDAVIK.Mastery.Reading.Analytics.Payloads;

namespace CYDAVIK.Mastery.Reading.Analytics.Interfaces
{
    public interface IAnalyticsEvent
    {
        long Time { get; set; }
        string TriggerType { get; }
    }
}
