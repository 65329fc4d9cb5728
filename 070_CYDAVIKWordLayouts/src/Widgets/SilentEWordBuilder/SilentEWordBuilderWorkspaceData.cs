/*
 * Workspace payload read from JSON for the silent-e word builder: the target whole word, the
 * phoneme tiles that spell it, and the distractor tiles mixed into the same pool.
 */
using System.Collections.Generic;
using CYDAVIK.WordLayouts.TileComponents;
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Widgets.SilentEWordBuilder
{
    public sealed class SilentEWordBuilderWorkspaceData
    {
        [JsonProperty]
        public WholeWordData WholeWord { get; private set; }
        
        [JsonProperty]
        public List<TileTextData> SinglePhonemes { get; private set; }
        
        [JsonProperty]
        public List<TileTextData> DistractorsPhonemes { get; private set; }
    }
}
