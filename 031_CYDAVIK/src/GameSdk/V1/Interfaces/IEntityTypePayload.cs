/*
 * Data form of an entity type: component payloads, dynamic settings with their type name, an
 * entity type name, a name and a prefab content name, with getters that return the settings object
 * and the entity and settings Types.
 */
using System;
using CYDAVIK.JsonServices.V1.Interfaces;
using Newtonsoft.Json;

namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IEntityTypePayload {
        IEntityComponentPayload[] Components { get; set; }
        IDynamicObject EntitySettings { get; set; }
        string EntitySettingsType { get; set; }
        string EntityType { get; set; }
        string Name { get; set; }
        string PrefabContentName { get; set; }

        IEntitySettings GetEntitySettings();
        
        Type GetEntityType();
        
        Type GetSettingsType();
    }
}
