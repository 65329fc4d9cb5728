using Newtonsoft.Json;

namespace CYDAVIK.TemplatesGameLogic.Data
{
    /// <summary>
    /// Deserialize the PSD prefab layer data information in a Data object
    /// </summary>
    public class PSDLayerData
    {
        #region Members

        /// <summary>
        /// One layer of a PSD layout; position and size are read as floats from JSON.
        /// </summary>
        [JsonProperty]
        public string name;

        [JsonProperty]
        public float x;

        [JsonProperty]
        public float y;

        [JsonProperty]
        public float width;

        [JsonProperty]
        public float height;

        [JsonProperty]
        public string ImageAddressableKey;

        #endregion //Members
    }
}
