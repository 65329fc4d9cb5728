using Newtonsoft.Json;

namespace CYDAVIK.ActivityRemoteLoader.Loader.Data
{
    /// <summary>
    ///     Model for an activity's LEGACY settings from the LCMS catalog / payload JSON
    /// </summary>
    internal class LegacyActivityData
    {
        /// <summary>
        ///     JSON Var for <see cref="Type"/>
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; private set; }
    }
}
