/*
 * Holds the deserialized data for one round and the summary that goes back out. Newtonsoft fills
 * only the members marked with JsonProperty. Target is rebuilt from the key string on every read,
 * and AllLetters joins the distractors with that target.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    [JsonObject(MemberSerialization.OptIn)]
    internal class SoundSliderRoundDataPayload
    {
        [JsonProperty]
        private LetterData _target { get; set; }

        [JsonProperty]
        private string _targetKey { get; set; }

        [JsonProperty]
        private Dictionary<string, LetterData[]> _distractors { get; set; }

        public bool IsSoundSliderV2
        {
            get
            {
                return Target.Letter.Length == 2;
            }
        }

        public LetterData Target
        {
            get
            {
                // The key must hold at least one '/'. For example, "x/y" gives LetterData("x",
                // "y"), and a key with no '/' throws because key[1] does not exist.
                var key = _targetKey.Split('/');
                return new LetterData(key[0], key[1]);
            }
        }

        public string TargetKey
        {
            get
            {
                return _targetKey;
            }
        }

        public LetterData[] AllLetters
        {
            get
            {
                // assumes only 1 set of distractors is available, which is standard for this game
                return _distractors.ElementAt(0).Value.Concat(new LetterData[] { Target }).ToArray();
            }
        }
    }

    /// <summary>
    /// The JsonProperty attributes let Newtonsoft serialize these private readonly fields under the
    /// names target_key and attempts.
    /// </summary>
    internal struct SoundSliderRoundSummary
    {
        [JsonProperty("target_key")]
        private readonly string _targetKey;

        [JsonProperty("attempts")]
        private readonly List<SoundSliderAttemptData> _attempts;

        public SoundSliderRoundSummary(string targetKey, List<SoundSliderAttemptData> attempts)
        {
            _targetKey = targetKey;
            _attempts = attempts;
        }
    }

    internal struct SoundSliderAttemptData
    {
        [JsonProperty("letter")]
        private readonly string _letter;

        /// <summary>
        /// Copies the token's letter when the attempt is recorded, so later changes to the token do
        /// not affect it.
        /// </summary>
        public SoundSliderAttemptData(SoundSliderToken token)
        {
            _letter = token.Letter;
        }
    }
}
