/*
 * Marks the end of a section in a unit, passing the unit name, id and sequence index to the base
 * unit event under its own trigger type.
 */
namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    public class UnitEndSectionEvent : AnalyticsUnitEvent
    {
        private const string _triggerType = "UnitEnd_Section";

        public UnitEndSectionEvent(string unitName, string unitUuid, int unitSequenceIndex) : base(_triggerType, unitName, unitUuid, unitSequenceIndex)
        {
        }
    }
}
