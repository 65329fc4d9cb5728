/*
 * Holds a player's properties as read from JSON, as a list of entries.
 */
namespace CYDAVIK.GameSdk.V1.Payloads
{
    using System.Collections.Generic;
    using GameSdk.V1.Interfaces;
    using Newtonsoft.Json;

    public class PlayerPropertiesPayload : IPlayerPropertiesPayload
    {
        [JsonProperty("properties")]
        public List<IPlayerPropertyPayload> Properties { get; set; }
    }
}
