/*
 * Top-level JSON data for a sorting round: its drop zones and draggables, plus the audio keys for
 * correct-answer feedback and each wrong-answer tier.
 */
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Widgets.Sorting
{
    public class SortingWorkspaceData
    {
        /// <summary>
        /// The two arrays are public fields rather than properties with private setters, so any
        /// code can replace them after loading.
        /// </summary>
        [JsonProperty]
        public SortingDropzoneData[] Dropzones;

        [JsonProperty]
        public SortingDraggableData[] Draggables;

        [JsonProperty]
        public string CAFB_Audio { get; private set; }
        
        [JsonProperty]
        public string WAFB1_Audio_Partial { get; private set; }
        
        [JsonProperty]
        public string WAFB1_Audio_Continue { get; private set; }
        
        [JsonProperty]
        public string WAFB2_Audio { get; private set; }
        
        [JsonProperty]
        public string WAFB2_Audio_B { get; private set; }
        
        [JsonProperty]
        public string WAFB3_Audio { get; private set; }
        
        [JsonProperty]
        public string WAFB3_Audio_B { get; private set; }
    }
}
