/*
 * Maps the template fields of a start-activity payload from JSON: the build type string and the
 * raw round objects, which are converted further one round at a time.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AppSpecific.Runtime.Debug.Activity.Validation
{
    internal class TemplateActivityPayload
    {
        /// <summary>
        /// Compared against the TemplateBuildType constants; only the game value leads to asset
        /// checks.
        /// </summary>
        [JsonProperty("build_type")]
        public string BuildType { get; private set; }

        [JsonProperty("RoundData")]
        public RoundsJson RoundData { get; private set; }

        internal class RoundsJson
        {
            [JsonProperty("Rounds")]
            public JToken[] Rounds { get; private set; }
        }
    }
}
