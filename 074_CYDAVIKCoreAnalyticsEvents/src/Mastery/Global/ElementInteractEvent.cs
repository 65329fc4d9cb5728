/*
 * Element interaction event with an element id and interaction type, the activity, round and
 * question context, and a destination id and name.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Global
{
    public struct ELementInteractEvent : IEvent<ELementInteractEvent>
    {
        [JsonProperty("element_id")] public string ElementId;
        [JsonProperty("interact_type")] public string InteractType;

        [JsonProperty("activity_id")] public string ActivityId;
        [JsonProperty("activity_instance_id")] public string ActivityInstanceId;
        [JsonProperty("round_instance_id")] public string RoundInstanceId;
        /// <summary>
        /// None of these context fields carries a NullValueHandling rule, and the int indexes are
        /// written as 0 when unset.
        /// </summary>
        [JsonProperty("round_index")] public int RoundIndex;
        [JsonProperty("question_instance_id")] public string QuestionInstanceId;
        [JsonProperty("question_index")] public int QuestionIndex;

        [JsonProperty("destination_id")] public string DestinationId;
        [JsonProperty("destination_name")] public string DestinationName;

        public string EventType => "element.interact";
    }
}
