/*
 * Holds one book's content as read by Newtonsoft.Json: an optional background music key, the page
 * list in JSON order, and keys for the intro and outro videos.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CYDAVIK.TemplatesBookPlayer.Data
{
    public class BookData
    {
        [JsonProperty("BackgroundMusicKey")]
        public string BackgroundMusicKey { get; protected set; } = string.Empty;

        /// <summary>
        /// A public field, so callers can replace or change the list; it starts empty, so a book
        /// whose JSON has no PagesData entry has zero pages rather than null.
        /// </summary>
        [JsonProperty("PagesData")]
        public List<PageData> PagesData = new List<PageData>();


        [JsonProperty("IntroVideoKey")]
        public string IntroVideoKey { get; protected set; } = string.Empty;
        [JsonProperty("OutroVideoKey")]
        public string OutroVideoKey { get; protected set; } = string.Empty;
        [JsonProperty("OutroYesVideoKey")]
        public string OutroYesVideoKey { get; protected set; } = string.Empty;
        [JsonProperty("OutroNoVideoKey")]
        public string OutroNoVideoKey { get; protected set; } = string.Empty;
    }
}
