/*
 * Defines the JSON shapes read by the select-answer controller. The workspace settings hold
 * TapMode and FeedbackVO. A separate layout text is deserialized with Json.NET into lists of
 * positioned image entries, each carrying a name, position, size and addressable keys for its
 * image and audio.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CYDAVIK.Template.SelectAnswerPretest
{
    public class PhotoshopData
    {
        /// <summary>
        /// Json.NET fills these private setters through the JsonProperty attributes, mapping the
        /// lowercase JSON keys onto the properties.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; private set; }

        [JsonProperty("x")]
        public float X { get; private set; }

        [JsonProperty("y")]
        public float Y { get; private set; }

        [JsonProperty("width")]
        public float Width { get; private set; }

        [JsonProperty("height")]
        public float Height { get; private set; }

        /// <summary>
        /// No name is given, so the JSON key is the property name itself.
        /// </summary>
        [JsonProperty]
        public string ImageAddressableKey { get; private set; }

        [JsonProperty("audio")]
        public string AudioAddressableKey { get; private set; }

        [JsonProperty("feedbackAudio")]
        public string FeedbackAudioAddressableKey { get; private set; }
    }
    public class ImagePropertiesData
    {
        /// <summary>
        /// Any list missing from the JSON stays null.
        /// </summary>
        [JsonProperty]
        public List<PhotoshopData> Dropzones { get; private set; }

        [JsonProperty]
        public List<PhotoshopData> CorrectAnswers { get; private set; }

        [JsonProperty]
        public List<PhotoshopData> Distractors { get; private set; }

        [JsonProperty]
        public List<PhotoshopData> Highlights { get; private set; }

        [JsonProperty]
        public List<PhotoshopData> SelectHighlights { get; private set; }

        [JsonProperty]
        public List<PhotoshopData> CAHighlights { get; private set; }

        [JsonProperty]
        public List<PhotoshopData> WAHighlights { get; private set; }

        [JsonProperty]
        public List<PhotoshopData> Backgrounds { get; private set; }

    }
    public class SelectAnswerPretestWorkspaceData
    {
        /// <summary>
        /// Not read from the workspace JSON; it is set only by DeserializeImageProperty, so it
        /// stays null until OnInit loads the layout.
        /// </summary>
        public ImagePropertiesData ImageProperties { get; private set; }

        public void DeserializeImageProperty(string data)
        {
            ImageProperties = JsonConvert.DeserializeObject<ImagePropertiesData>(data);
        }

        [JsonProperty]
        public bool TapMode { get; private set; }

        [JsonProperty]
        public string FeedbackVO { get; private set; }
    }
}
