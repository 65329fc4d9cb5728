/*
 * JSON description of one Elkonin exercise: the correct answer, preplaced and option blurts, the
 * target word and phoneme, an image key, several voice-over keys and elongated-read timestamps.
 */
using System.Collections.Generic;
using CYDAVIK.WordLayouts.Widgets.Elkonin.BlurtComponents;
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Widgets.Elkonin
{
    public class ElkoninWorkspaceData
    {
        /// <summary>
        /// Keeps its initializer value of true when the JSON omits it.
        /// </summary>
        [JsonProperty]
        public bool OverrideTimeStamps = true;

        [JsonProperty]
        public BlurtElkoninData CorrectAnswerBlurt;

        /// <summary>
        /// List fields have no initializer, so any omitted from the JSON stay null.
        /// </summary>
        [JsonProperty]
        public List<BlurtElkoninData> PreplacedBlurts;

        [JsonProperty]
        public List<BlurtElkoninData> AnswerOptionBlurts;

        [JsonProperty]
        public List<string> ElongatedReadTimeStamps;

        [JsonProperty]
        public string TargetWord;

        [JsonProperty]
        public string TargetPhoneme;

        [JsonProperty]
        public string TargetWordImageAddressableKey;

        [JsonProperty]
        public string ElongatedTargetVOAddressableKey;

        [JsonProperty]
        public string ElongatedInitialVOAddressableKey;
         
        [JsonProperty]
        public string NormalReadVOAddressableKey;

        [JsonProperty]
        public string HostCorrectPhonemeVOAddressableKey;

        [JsonProperty]
        public string HostPhonemeToRemoveVOAddressableKey;
    }
}
