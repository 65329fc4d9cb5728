/*
 * Adds unit identity to an event: a name, a UUID and a sequence index, plus a derived "name_index"
 * string that the start and end subclasses share.
 */
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    public class AnalyticsUnitEvent : AnalyticsEvent
    {
        public string UnitName { get; private set; }

        // Current game round for Round
        [JsonProperty("unit_seq")]
        public int UnitSequenceIndex { get; private set; }

        // unitName + "_" + unitSequenceIndex
        [JsonProperty("unit_name_seq")]
        public string UnitNameSequenced { get; private set; }

        // UUID that represents this particular instance of game state
        public string UnitUuid { get; private set; }

        public AnalyticsUnitEvent(string triggerType, string unitName, string unitUuid, int unitSequenceIndex = 0)
            : base(triggerType)
        {
            UnitName = unitName;
            UnitSequenceIndex = unitSequenceIndex;
            // Example: unitName "spelling" with index 3 gives "spelling_3"; the default index 0
            // gives "spelling_0".
            UnitNameSequenced = string.Format("{0}_{1}", unitName, unitSequenceIndex);
            UnitUuid = unitUuid;
        }
    }
}
