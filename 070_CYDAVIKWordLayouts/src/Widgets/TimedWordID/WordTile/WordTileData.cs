/*
 * JSON-backed data for one word tile; its properties are set only by deserialization.
 */
using System;
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Widgets.TimedWordID.WordTile
{
    [Serializable]
    public sealed class WordTileData
    {

        /// <summary>
        /// A tile counts as correct when PromptVO holds any non-whitespace text; null, empty or
        /// blank text means incorrect.
        /// </summary>
        [JsonIgnore]
        public bool IsCorrect => !string.IsNullOrEmpty(PromptVO?.Trim()) ;
        
        [JsonProperty]

        public string Word { get; private set; }
        [JsonProperty]

        public string PromptVO { get; private set; }
        [JsonProperty]

        public string CorrectAnswerVO { get; private set; }
    }
}
