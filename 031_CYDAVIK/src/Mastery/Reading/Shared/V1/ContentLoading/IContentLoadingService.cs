/*
 * Loads named content items asynchronously, resolving each promise with a Unity object or a
 * JSON-deserialized value. An item is addressed from a scene with set and item names, from a scene
 * payload with set and item names, or from a content set payload with an item name;
 * LoadContentItem also accepts a single item payload. The plural overloads take an array of item
 * names and resolve with an array. CreateEntity and CreateEntities build entities by name within a
 * scene.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading
{
    public interface IContentLoadingService
    {
        /// <summary>
        /// T must be a UnityEngine.Object here, while the JSON overloads place no constraint on T.
        /// </summary>
        IPromise<T> LoadContentItem<T>(IScene scene, string contentSetName, string contentItemName)
            where T : UnityEngine.Object;

        IPromise<T> LoadContentItem<T>(IScenePayload scenePayload, string contentSetName, string contentItemName)
            where T : UnityEngine.Object;

        IPromise<T> LoadContentItem<T>(IContentSetPayload contentSetPayload, string contentItemName)
            where T : UnityEngine.Object;

        IPromise<T> LoadContentItem<T>(IContentItemPayload contentItemPayload)
            where T : UnityEngine.Object;

        IPromise<T[]> LoadContentItems<T>(IScene scene, string contentSetName, string[] contentItemNames)
            where T : UnityEngine.Object;

        IPromise<T[]> LoadContentItems<T>(IScenePayload scenePayload, string contentSetName, string[] contentItemNames)
            where T : UnityEngine.Object;

        IPromise<T[]> LoadContentItems<T>(IContentSetPayload contentSetPayload, string[] contentItemNames)
            where T : UnityEngine.Object;

        IPromise<T> LoadAndDeserializeJson<T>(IScene scene, string contentSetName, string contentItemName);

        IPromise<T> LoadAndDeserializeJson<T>(IScenePayload scenePayload, string contentSetName, string contentItemName);

        IPromise<T> LoadAndDeserializeJson<T>(IContentSetPayload contentSetPayload, string contentItemName);

        IPromise<T[]> LoadAndDeserializeJsons<T>(IScene scene, string contentSetName, string[] contentItemNames);

        IPromise<T[]> LoadAndDeserializeJsons<T>(IScenePayload scenePayload, string contentSetName, string[] contentItemNames);

        IPromise<T[]> LoadAndDeserializeJsons<T>(IContentSetPayload contentSetPayload, string[] contentItemNames);

        IPromise<IEntity> CreateEntity(IScene scene, string entityName);
        IPromise<IEntity[]> CreateEntities(IScene scene, string[] entityNames);
    }
}
