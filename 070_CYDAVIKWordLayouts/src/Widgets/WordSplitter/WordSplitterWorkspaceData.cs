/*
 * Holds one word-splitter item as read by Newtonsoft.Json: the word, one audio key per syllable,
 * the word's audio, the answer choices and a WAFB3 string.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
   
namespace CYDAVIK.WordLayouts.Widgets.WordSplitter
{
    public class WordSplitterWorkspaceData
    {
        [JsonProperty]
        public string Word;
        [JsonProperty]
        public Syllable[] SyllableAudios;
        /// <summary>
        /// Read from the JSON key "Word Audio", which contains a space, rather than from the field
        /// name.
        /// </summary>
        [JsonProperty("Word Audio")]
        public string WordAudio;
        [JsonProperty]
        public string WAFB3;
        [JsonProperty]
        public string[] Choices;

    }

    public class Syllable
    {
        [JsonProperty]
        public string Audio;
    }
}
