/*
 * Records the end of an activity unit under trigger "UnitEnd_Activity", with a status text, a
 * Duration that LogEndActivity fills in milliseconds, and a Score that may be null.
 */
namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    public class ActivityEndEvent : AnalyticsUnitEvent
    {
        private const string _triggerType = "UnitEnd_Activity";

        public string Status { get; private set; }
        public long Duration { get; private set; }
        public int? Score { get; private set; }

        public ActivityEndEvent(string status, long duration, int? score, string unitName, string unitUuid)
            : base(_triggerType, unitName, unitUuid)
        {
            Status = status;
            Duration = duration;
            Score = score;
        }
    }
}
