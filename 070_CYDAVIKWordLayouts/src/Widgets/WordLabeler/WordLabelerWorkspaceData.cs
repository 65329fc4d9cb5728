/*
 * JSON-deserialized item data; the controller splits Prompt into letter-team tiles.
 */
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Widgets.WordLabeler
{
    public class WordLabelerWorkspaceData
    {
        [JsonProperty]
        public string CorrectAnswer;
        
        [JsonProperty]
        public string Prompt;
    }
}
