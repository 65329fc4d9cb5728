/*
 * Scene contract tied to its game and payload: it takes settings, loads through a promise, sets
 * up, attaches and detaches entities, and exposes SceneCompleted.
 */
using CYDAVIK.GameSdk.V1.Events;
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IScene {
        event SceneCompletedHandler SceneCompleted;
        GameObject GameObject { get; }
        IScenePayload ScenePayload { get; set; }
        IGame Game { get; set; }
        
        void SetSettings(ISceneSettings sceneSettings);
        
        CYDAVIK.Promises.V1.Interfaces.IPromise Load();
        
        void Setup();
        
        void AttachEntity(IEntity entity);
        void DetachEntity(IEntity entity);
    }
}
