/*
 * Data form of a scene: content sets, entity types, bundles to preload, name, dynamic settings and
 * type names. Lookups find content sets by name and entity types by name or Type. Getters return a
 * settings object and the scene and settings Types.
 */
using System;
using CYDAVIK.JsonServices.V1.Interfaces;
using Newtonsoft.Json;

namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IScenePayload 
    {
        IContentSetPayload[] ContentSets { get; set; }
        IEntityTypePayload[] EntityTypes { get; set; }
        string[] PreloadBundles { get; set; }
        string SceneName { get; set; }
        IDynamicObject SceneSettings { get; set; }
        string SceneSettingsType { get; set; }
        string SceneType { get; set; }

        IContentSetPayload GetContentSet(string name);
        
        IEntityTypePayload GetEntityType(string name);
        IEntityTypePayload GetEntityType(Type type);
        
        /// <summary>
        /// Shortcut to a single content item by name, returning one IContentItemPayload.
        /// </summary>
        IContentItemPayload GetFirstContentItem(string name);
        
        ISceneSettings GetSceneSettings();
        
        Type GetSceneType();
        
        Type GetSettingsType();
    }
}
