/*
 * JSON-loaded vowel and consonant team lists in the shape SplitWord takes as input.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Utilities
{
    public class LetterTeamsData
    {
        [JsonProperty]
        public List<string> VowelTeams;
        [JsonProperty]
        public List<string> ConsonantTeams;
    }
}
