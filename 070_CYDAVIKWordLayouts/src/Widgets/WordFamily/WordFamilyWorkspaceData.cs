/*
 * JSON data for one word-family round: a list of tile entries plus the rime tile's label and
 * voice-over keys. Newtonsoft fills the private setters because they carry JsonProperty.
 */
using CYDAVIK.Reading.TilesService.Data;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CYDAVIK.WordLayouts.Widgets.WordFamily
{
    public class WordFamilyWorkspaceData
    {
        [JsonProperty]
        public List<WordFamilyTileData> WordFamilyTiles;

        [JsonProperty]
        public string RimeTileLabel { get; private set; }
        
        [JsonProperty]
        public string RimeTileVO { get; private set; }

        [JsonProperty]
        public string NarratorRimeTileVO { get; private set; }
    }

    /// <summary>
    /// One entry per family tile; its count sets how many tile slots the workspace keeps.
    /// </summary>
    public class WordFamilyTileData
    {
        [JsonProperty]
        public string Label { get; private set; }
        
        /// <summary>
        /// This is the only property here with a public setter, so other code can assign it after
        /// loading.
        /// </summary>
        public string Answer { get; set; }
        
        [JsonProperty]
        public string TileFragmentVO { get; private set; }
        
        [JsonProperty]
        public string WordVO { get; private set; }
        
        [JsonProperty]
        public string WordVONarrator { get; private set; }
    }
}
