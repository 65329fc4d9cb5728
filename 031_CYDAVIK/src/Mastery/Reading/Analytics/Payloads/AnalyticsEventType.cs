/*
 * Four categories an analytics payload can be tagged with in CreatePayloadWithEvents.
 */
namespace CYDAVIK.Mastery.Reading.Analytics.Payloads
{
    public enum AnalyticsEventType
    {
        Hub,
        Header,
        Game,
        MetaGame
    }
}
