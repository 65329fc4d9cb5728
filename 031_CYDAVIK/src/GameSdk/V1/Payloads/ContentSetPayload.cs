/*
 * Groups content items under a name and finds an item by its name.
 */
namespace CYDAVIK.GameSdk.V1.Payloads
{
    using GameSdk.V1.Interfaces;
    using JsonServices.V1.Attributes;

    public class ContentSetPayload : IContentSetPayload
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("contentItems")]
        public IContentItemPayload[] Items { get; set; }

        /// <summary>
        /// Returns the first item whose name matches, or null when the list is null or has no
        /// match.
        /// </summary>
        public IContentItemPayload FindByName(string name)
        {
            if (Items != null)
            {
                foreach (var itemPayload in Items)
                {
                    if (itemPayload.Name == name)
                    {
                        return itemPayload;
                    }
                }
            }

            return null;

        }
    }
}
