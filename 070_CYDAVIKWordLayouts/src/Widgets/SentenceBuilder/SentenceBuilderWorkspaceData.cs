/*
 * Holds one round's settings, filled by Newtonsoft through private setters: the punctuation added
 * to the last answer tile, the correct tiles in sentence order, and distractors mixed in.
 */
using System.Collections.Generic;
using CYDAVIK.WordLayouts.TileComponents;
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Widgets.SentenceBuilder
{
    /// <summary>
    /// Contains data specific to the Sentence Builder.
    /// </summary>
    public sealed class SentenceBuilderWorkspaceData
    {
        [JsonProperty] public string Punctuation { get; private set; }
        [JsonProperty] public List<TileTextData> CorrectSequence { get; private set; }
        [JsonProperty] public List<TileTextData> Distractors { get; private set; }
    }
}
