/*
 * Describes one content item read from JSON: its name, how it is loaded, its path and its bundle.
 * Parsing the load type string turns it into a ContentLoadType.
 */
namespace CYDAVIK.GameSdk.V1.Payloads
{
    using GameSdk.V1.Interfaces;
    using Newtonsoft.Json;

    public class ContentItemPayload : IContentItemPayload
    {
        /// <summary>
        /// Has no JsonProperty, so the serializer's default naming for Name applies.
        /// </summary>
        public string Name { get; set; }

        [JsonProperty("loadType")]
        public string LoadType { get; set; }

        [JsonProperty("contentPath")]
        public string ContentPath { get; set; }

        [JsonProperty("bundleName")]
        public string BundleName { get; set; }

        public ContentItemPayload()
        {
            // New items default to the AssetBundle load type unless the JSON gives another.
            LoadType = ContentLoadType.AssetBundle.ToString();
        }

        public ContentItemPayload(IContentItemPayload otherPayload)
        {
            Name = otherPayload.Name;
            LoadType = otherPayload.LoadType;
            ContentPath = otherPayload.ContentPath;
            BundleName = otherPayload.BundleName;
        }

        public ContentLoadType GetLoadType()
        {
            // Enum.Parse is case-sensitive here and throws on a null or unknown name.
            return (ContentLoadType)System.Enum.Parse(typeof(ContentLoadType), LoadType);
        }
    }
}
