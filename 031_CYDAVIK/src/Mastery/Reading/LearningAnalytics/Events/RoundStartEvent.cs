/*
 * Records the start of a round within a unit. The unit name, id and sequence index go to the base
 * unit event. The three setters attach optional target, choice and shown values under public keys,
 * so other code can refer to the same field names.
 */
namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    public class RoundStartEvent : AnalyticsUnitEvent
    {   
        private const string _triggerType = "UnitStart_Round";

        public const string TargetValueKey = "target_value";
        public const string PossibleChoicesKey = "possible_choices";
        public const string ShownValueKey = "shown_value";

        public RoundStartEvent(string unitName, string unitUuid, int unitSequenceIndex) : base(_triggerType, unitName, unitUuid, unitSequenceIndex)
        {
        }

        /// <summary>
        /// Accepts any value and passes it to AddField as is.
        /// </summary>
        public void SetTargetValue(object targetValue)
        {
            AddField(TargetValueKey, targetValue);
        }

        public void SetPossibleChoices(object possibleChoices)
        {
            AddField(PossibleChoicesKey, possibleChoices);
        }

        public void SetShownValue(object shownValue)
        {
            AddField(ShownValueKey, shownValue);
        }
    }
}
