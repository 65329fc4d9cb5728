/*
 * Carries the adaptive scoring outcome of one activity: its id, tickets earned and stars earned.
 */
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.Activities.Payloads
{
    public class AdaptiveScoringResultsPayload
    {
        /// <summary>
        /// One shared placeholder instance, built in the static constructor, for use when there are
        /// no results.
        /// </summary>
        public static AdaptiveScoringResultsPayload Empty { get; private set; }

        [JsonProperty]
        public string ActivityId { get; private set; }

        [JsonProperty]
        public int TicketsEarned { get; private set; }

        [JsonProperty]
        public int StarsEarned { get; private set; }

        static AdaptiveScoringResultsPayload()
        {
            Empty = new AdaptiveScoringResultsPayload("00000", 0, 0);
        }

        public AdaptiveScoringResultsPayload(string activityId, int ticketsEarned, int starsEarned)
        {
            ActivityId = activityId;
            TicketsEarned = ticketsEarned;
            StarsEarned = starsEarned;
        }
    }
}
