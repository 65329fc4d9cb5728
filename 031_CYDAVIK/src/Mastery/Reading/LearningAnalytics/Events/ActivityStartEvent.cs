namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    // Represents an event where the activity begins.
    public class ActivityStartEvent : AnalyticsUnitEvent
    {
        /// <summary>
        /// Sequence index is always 0, because the activity is a single unit.
        /// </summary>
        private const string _triggerType = "UnitStart_Activity";

        // Start of Unit: Game
        // unitName = game_code, unit_uuid = system assigned

        public ActivityStartEvent(string unitName, string unitUuid)
            : base(_triggerType, unitName, unitUuid)
        {

        }
    }
}
