using Newtonsoft.Json;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// The <see cref="WebFormLinkerData"/> class holds a key, which is a unique identifier of a web form, and can be used for API calls for that web form. 
    /// </summary>
    public class WebFormLinkerData
    {
        /// <summary>
        /// The <see cref="Key"/> property is a unique identifier of a web form, and can be used for API calls for that web form.
        /// </summary>
        [JsonProperty("Key")]
        public string Key { get; private set; } = string.Empty;
    }
}
