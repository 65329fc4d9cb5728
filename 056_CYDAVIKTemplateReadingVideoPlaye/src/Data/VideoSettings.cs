/*
 * Holds one round's video options, read from JSON by Newtonsoft.Json through the named keys. The
 * "Video" key fills VideoUrl, and the private setters leave deserialization as the only writer.
 */
using Newtonsoft.Json;

namespace CYDAVIK.TemplateReadingVideoPlayer.Data
{
    public class VideoSettings
    {
        [JsonProperty("Video")]
        public string VideoUrl { get; private set; }

        [JsonProperty("HasSkipButton")]
        public bool HasSkipButton { get; private set; }

        [JsonProperty("CanTapToPause")]
        public bool CanTapToPause { get; private set; }
        
        [JsonProperty("PlayOnRoundStart")]
        public bool PlayOnRoundStart { get; private set; }
    }
}
