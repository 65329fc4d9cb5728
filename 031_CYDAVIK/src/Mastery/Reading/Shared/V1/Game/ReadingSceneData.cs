/*
 * Scene settings read from JSON, where Json.NET's JsonProperty attribute lets the deserializer set
 * the private setters for the game and scene entity names.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Game
{
    public class ReadingSceneData : ISceneSettings
    {
        [JsonProperty]
        public string GameName { get; private set; }
        [JsonProperty]
        public string SceneEntityName { get; private set; }
    }
}
