using Newtonsoft.Json;

namespace CYDAVIK.ActivityRemoteLoader.Loader.Data
{
    /// <summary>
    ///     Model for activity's LEGACY settings from the LCMS catalog / payload JSON
    /// </summary>
    internal class LegacyActivitySettings
    {
        /// <summary>
        ///     JSON Var for <see cref="ActivityData"/>
        /// </summary>
        [JsonProperty("activity_data")]
        public LegacyActivityData ActivityData { get; private set; }
    }
}
