/*
 * Describes one entity component read from JSON. The type names are resolved through
 * TypeLookupUtilities, and the raw settings object is turned into a typed settings object.
 */
namespace CYDAVIK.GameSdk.V1.Payloads
{
    using System;
    using GameSdk.V1.Interfaces;
    using GameSdk.V1.Utilities;
    using JsonServices.V1.Interfaces;
    using Newtonsoft.Json;

    public class EntityComponentPayload : IEntityComponentPayload
    {
        [JsonProperty("componentType")]
        public string ComponentType { get; set; }

        [JsonProperty("componentPath")]
        public string ComponentPath { get; set; }

        [JsonProperty("settingsType")]
        public string SettingsType { get; set; }

        [JsonProperty("settings")]
        public IDynamicObject Settings { get; set; }

        public Type GetComponentType()
        {
            return TypeLookupUtilities.FindTypeInAssemblies(ComponentType);
        }

        public Type GetSettingsType()
        {
            return TypeLookupUtilities.FindTypeInAssemblies(SettingsType);
        }

        /// <summary>
        /// Returns null when the settings type cannot be resolved. Otherwise it converts the JSON
        /// settings to that type, or builds a default instance when no settings were given, which
        /// needs a public parameterless constructor. The cast throws if the resolved type does not
        /// implement IEntityComponentSettings.
        /// </summary>
        public IEntityComponentSettings GetSettings()
        {
            var settingsType = GetSettingsType();

            IEntityComponentSettings settings = null;
            if (settingsType != null)
            {
                if (Settings != null)
                {
                    settings = (IEntityComponentSettings)Settings.ToObject(settingsType);
                }
                else
                {
                    settings = (IEntityComponentSettings)Activator.CreateInstance(settingsType);
                }
            }

            return settings;
        }
    }
}
