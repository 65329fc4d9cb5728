/*
 * Marks the start of a section in a unit, passing the unit name, id and sequence index to the base
 * unit event under its own trigger type.
 */
namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    public class UnitStartSectionEvent : AnalyticsUnitEvent
    {
        private const string _triggerType = "UnitStart_Section";

        public UnitStartSectionEvent(string unitName, string unitUuid, int unitSequenceIndex) : base(_triggerType, unitName, unitUuid, unitSequenceIndex)
        {
        }
    }
}
