/*
 * Holds the addressable keys for one sentence-builder round, read with Newtonsoft.Json from the
 * configuration; JsonProperty lets the private setters be filled.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace CYDAVIK.WordLayouts.RoundControllers.SentenceBuilder
{
    [Serializable]
    public class SentenceBuilderRoundData
    {
        [JsonProperty]
        public string PromptImageAddressableKey { get; private set; }

        [JsonProperty]
        public string NarratorNormalReadAddressableKey { get; private set; }

        [JsonProperty]
        public string NarratorSegmentedReadAddressableKey { get; private set; }

        public static SentenceBuilderRoundData DeserializeRoundData(string data, int round)
        {
            // The null-conditional steps turn a missing RoundData or Rounds key into null rather
            // than an exception; round 2 reads RoundData.Rounds[2].
            var roundData = (JObject.Parse(data)["RoundData"]?["Rounds"]?[round])?.ToObject<SentenceBuilderRoundData>();

            if (roundData != null)
            {
                return roundData;
            }

            Debug.LogError("Failed to load custom round data");
            return null;
        }
    }
}
