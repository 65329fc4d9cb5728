/*
 * Describes a word-association layout read from JSON: PhotoshopData is one named rectangle with
 * image and audio keys, ImagePropertiesData groups rectangles by role, and
 * WordAssociationWorkspaceData holds a tap-mode flag plus image properties parsed from a separate
 * JSON string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.WordAssociation
{
    /// <summary>
    /// Setters are private, so Newtonsoft fills them only because each property carries
    /// JsonProperty.
    /// </summary>
    public class PhotoshopData
    {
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
        /// With no name given, this reads the JSON key ImageAddressableKey, unlike the lower-case
        /// keys above.
        /// </summary>
        [JsonProperty]
        public string ImageAddressableKey { get; private set; }

        [JsonProperty("audio")]
        public string AudioAddressableKey { get; private set; }

        [JsonProperty("feedbackAudio")]
        public string FeedbackAudioAddressableKey { get; private set; }
    }

    /// <summary>
    /// Any list absent from the JSON stays null, not empty.
    /// </summary>
    public class ImagePropertiesData
    {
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

    public class WordAssociationWorkspaceData
    {
        /// <summary>
        /// Without JsonProperty it stays null when the workspace is deserialized; only
        /// DeserializeImageProperty sets it, each call replacing the last value.
        /// </summary>
        public ImagePropertiesData ImageProperties { get; private set; }

        public void DeserializeImageProperty(string data)
        {
            ImageProperties = JsonConvert.DeserializeObject<ImagePropertiesData>(data);
        }

        [JsonProperty]
        public bool TapMode { get; private set; }
    }
}
