using Newtonsoft.Json;

namespace CYDAVIK.ActivityRemoteLoader.Loader.Data
{
    /// <summary>
    ///     Model for an endpoint's completed activity payload JSON
    /// </summary>
    internal class EndActivityPayload
    {
        /// <summary>
        ///     JSON Var for <see cref="CompletedActivityInfo"/>
        /// </summary>
        [JsonProperty("completed_activity_info")]
        public CompletedActivityInfo CompletedActivityInfo;
    }
}
