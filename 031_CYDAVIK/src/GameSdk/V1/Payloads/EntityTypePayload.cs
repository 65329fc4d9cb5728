/*
 * Describes an entity type read from JSON: its name, its entity and settings types, its prefab
 * content name and its component list. Type names are resolved through TypeLookupUtilities, and
 * the raw settings object is converted to that settings type.
 */
namespace CYDAVIK.GameSdk.V1.Payloads
{
    using System;
    using GameSdk.V1.Interfaces;
    using GameSdk.V1.Utilities;
    using JsonServices.V1.Interfaces;
    using Newtonsoft.Json;

    public class EntityTypePayload : IEntityTypePayload
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("entityType")]
        public string EntityType { get; set; }

        [JsonProperty("entitySettingsType")]
        public string EntitySettingsType { get; set; }

        [JsonProperty("entitySettings")]
        public IDynamicObject EntitySettings { get; set; }

        [JsonProperty("prefabContentName")]
        public string PrefabContentName { get; set; }

        [JsonProperty("components")]
        public IEntityComponentPayload[] Components { get; set; }

        public Type GetEntityType()
        {
            Type type = null;
            // A null type name returns null without a lookup.
            if (this.EntityType != null)
            {
                type = TypeLookupUtilities.FindTypeInAssemblies(this.EntityType);
            }
            return type;
        }

        public Type GetSettingsType()
        {
            return TypeLookupUtilities.FindTypeInAssemblies(EntitySettingsType);
        }

        /// <summary>
        /// Returns null when the settings type cannot be resolved. Otherwise the settings are
        /// always converted from EntitySettings, with no default instance like the one in the
        /// component payload. The cast throws if the resolved type does not implement
        /// IEntitySettings.
        /// </summary>
        public IEntitySettings GetEntitySettings()
        {
            var settingsType = GetSettingsType();

            IEntitySettings settings = null;
            if (settingsType != null)
            {
                settings = (IEntitySettings)EntitySettings.ToObject(settingsType);
            }

            return settings;
        }
    }
}
