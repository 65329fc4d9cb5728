/*
 * Describes one scene read from JSON: its types, its settings, the bundles to preload, its entity
 * types and its content sets. Game uses SceneName to find scenes and PreloadBundles to fetch
 * bundles before setup. The lookup methods scan their arrays in order and return the first match
 * or null.
 */
namespace CYDAVIK.GameSdk.V1.Payloads
{
    using System;
    using GameSdk.V1.Interfaces;
    using GameSdk.V1.Utilities;
    using JsonServices.V1.Interfaces;
    using Newtonsoft.Json;

    public class ScenePayload : IScenePayload
    {
        [JsonProperty("sceneName")]
        public string SceneName { get; set; }

        [JsonProperty("sceneType")]
        public string SceneType { get; set; }

        [JsonProperty("sceneSettingsType")]
        public string SceneSettingsType { get; set; }

        [JsonProperty("preloadBundles")]
        public string[] PreloadBundles { get; set; }

        [JsonProperty("sceneSettings")]
        public IDynamicObject SceneSettings { get; set; }

        [JsonProperty("entityTypes")]
        public IEntityTypePayload[] EntityTypes { get; set; }

        [JsonProperty("contentSets")]
        public IContentSetPayload[] ContentSets { get; set; }

        public Type GetSceneType()
        {
            return TypeLookupUtilities.FindTypeInAssemblies(SceneType);
        }

        public Type GetSettingsType()
        {
            return TypeLookupUtilities.FindTypeInAssemblies(SceneSettingsType);
        }

        /// <summary>
        /// Returns null when the settings type cannot be resolved; the cast throws if the resolved
        /// type does not implement ISceneSettings.
        /// </summary>
        public ISceneSettings GetSceneSettings()
        {
            var settingsType = GetSettingsType();

            ISceneSettings settings = null;
            if (settingsType != null)
            {
                settings = (ISceneSettings)SceneSettings.ToObject(settingsType);
            }

            return settings;
        }

        /// <summary>
        /// Matches the stored EntityType string against the type's full name, so the string must be
        /// namespace-qualified: "Game.Units.Enemy" matches, "Enemy" does not.
        /// </summary>
        public IEntityTypePayload GetEntityType(Type type)
        {
            foreach (var payload in EntityTypes)
            {
                if (payload.EntityType == type.FullName)
                {
                    return payload;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on the entity type's Name, not on its type string.
        /// </summary>
        public IEntityTypePayload GetEntityType(string name)
        {
            foreach (var payload in EntityTypes)
            {
                if (payload.Name == name)
                {
                    return payload;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first content set with this name, or null.
        /// </summary>
        public IContentSetPayload GetContentSet(string name)
        {
            foreach (var contentSet in ContentSets)
            {
                if (contentSet.Name == name)
                {
                    return contentSet;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches every content set in array order and returns the first item with this name, so
        /// an item name used in two sets resolves to the earlier set.
        /// </summary>
        public IContentItemPayload GetFirstContentItem(string name)
        {
            foreach (var contentSet in ContentSets)
            {
                foreach (var contentItem in contentSet.Items)
                {
                    if (contentItem.Name == name)
                    {
                        return contentItem;
                    }
                }
            }

            return null;
        }
    }
}
