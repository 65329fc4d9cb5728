/*
 * Holds the daily meter's previous and current percentages from the hub response, which
 * HubAPIProcessor passes unchanged into DailyMeterInfo.
 */
using CYDAVIK.MasteryHub.Data;
using Newtonsoft.Json;
using UnityEngine;

namespace CYDAVIK.MasteryHub.API
{
    internal class DailyMeterInfoResponse
    {
        [JsonProperty("previous_percentage")]
        public float PreviousPercentage { get; private set; }

        [JsonProperty("current_percentage")]
        public float CurrentPercentage { get; private set; }
    }
}
