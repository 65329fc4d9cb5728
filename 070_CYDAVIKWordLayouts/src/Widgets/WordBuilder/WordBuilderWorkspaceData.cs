/*
 * Newtonsoft-filled word builder data: the target word, its correct phoneme tiles and the
 * distractor tiles.
 */
using System.Collections.Generic;
using CYDAVIK.WordLayouts.TileComponents;
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Widgets.WordBuilder
{
    public sealed class WordBuilderWorkspaceData
    {
        [JsonProperty] public WholeWordData WholeWord { get; private set; }
        [JsonProperty] public List<TileTextData> SinglePhonemes { get; private set; }
        [JsonProperty] public List<TileTextData> DistractorsPhonemes { get; private set; }
    }
}
