using Newtonsoft.Json;

namespace CYDAVIK.ActivityRemoteLoader.Loader.Data
{
    /// <summary>
    ///     Model for activity's completed activity info from the LCMS catalog / payload JSON
    /// </summary>
    internal class CompletedActivityInfo
    {
        /// <summary>
        ///     JSON Var for <see cref="Stars"/>
        /// </summary>
        [JsonProperty("stars_earned")]
        public int Stars;
    }
}
