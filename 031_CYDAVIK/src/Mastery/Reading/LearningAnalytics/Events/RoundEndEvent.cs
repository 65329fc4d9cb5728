/*
 * Ends a round unit with its Duration and a Score that may be null; whether scaffolding was used
 * and the attempt count are optional fields.
 */
namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    // Represents an event at the end of a game round.
    public class RoundEndEvent : AnalyticsUnitEvent
    {
        private const string _triggerType = "UnitEnd_Round";

        /// <summary>
        /// Keys under which the setters store values in OptionalParams; calling a setter twice
        /// overwrites the earlier value.
        /// </summary>
        private const string _scaffoldingKey = "scaffolding";
        private const string _attemptsKey = "attempts";

        public long Duration { get; private set; }
        public int? Score { get; private set; }

        public RoundEndEvent(long duration, int? score, string unitName, string unitUuid, int unitSequenceIndex)
            : base(_triggerType, unitName, unitUuid, unitSequenceIndex)
        {
            Duration = duration;
            Score = score;
        }

        // Optional Params

        public void SetUsedScaffolding(bool usedScaffolding)
        {
            this.AddField(_scaffoldingKey, usedScaffolding);
        }

        public void SetAttempts(int attempts)
        {
            this.AddField(_attemptsKey, attempts);
        }
    }
}
