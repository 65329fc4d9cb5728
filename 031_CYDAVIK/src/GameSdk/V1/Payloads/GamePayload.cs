/*
 * Describes a whole game read from JSON: its game and settings types, its format, its design
 * resolution, its bootstrap types and its scenes. Type names are resolved through
 * TypeLookupUtilities, and the raw game settings are converted to that settings type. Game uses
 * the Scenes array when it loads scenes by index or by name.
 */
namespace CYDAVIK.GameSdk.V1.Payloads
{
    using System;
    using GameSdk.V1.Interfaces;
    using GameSdk.V1.Utilities;
    using JsonServices.V1.Interfaces;
    using Newtonsoft.Json;

    public class GamePayload : IGamePayload
    {
        [JsonProperty("gameType")]
        public string GameType { get; set; }

        [JsonProperty("gameSettingsType")]
        public string GameSettingsType { get; set; }

        [JsonProperty("gameFormat")]
        public string GameFormat { get; set; }

        [JsonProperty("bootstrapTypes")]
        public string[] BootstrapTypes { get; set; }

        [JsonProperty("designSizeX")]
        public int DesignSizeX { get; set; }

        [JsonProperty("designSizeY")]
        public int DesignSizeY { get; set; }

        [JsonProperty("gameSettings")]
        public IDynamicObject GameSettings { get; set; }

        [JsonProperty("scenes")]
        public IScenePayload[] Scenes { get; set; }

        /// <summary>
        /// These defaults, Canvas at 800 by 600, stay only when the JSON leaves the fields out.
        /// </summary>
        public GamePayload()
        {
            GameFormat = "Canvas";
            DesignSizeX = 800;
            DesignSizeY = 600;
        }

        public Type GetGameType()
        {
            return TypeLookupUtilities.FindTypeInAssemblies(GameType);
        }

        public Type GetSettingsType()
        {
            return TypeLookupUtilities.FindTypeInAssemblies(GameSettingsType);
        }

        /// <summary>
        /// Returns null when the settings type cannot be resolved. The cast throws if the resolved
        /// type does not implement IGameSettings.
        /// </summary>
        public IGameSettings GetGameSettings()
        {
            var settingsType = GetSettingsType();

            IGameSettings settings = null;
            if (settingsType != null)
            {
                settings = (IGameSettings)GameSettings.ToObject(settingsType);
            }

            return settings;
        }

        /// <summary>
        /// Returns the first scene whose name matches, or null when none does.
        /// </summary>
        public IScenePayload GetScenePayload(string sceneName)
        {
            foreach (var scenePayload in Scenes)
            {
                if (scenePayload.SceneName == sceneName)
                {
                    return scenePayload;
                }
            }

            return null;
        }
    }
}
