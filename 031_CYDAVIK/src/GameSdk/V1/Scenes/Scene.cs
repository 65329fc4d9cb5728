/*
 * Base scene component that Game parents, loads and then sets up, in that order. Load goes through
 * the overridable OnLoad, which resolves at once by default. The scene raises SceneCompleted when
 * CompleteScene is called, and it parents entities under itself or destroys them when they are
 * detached.
 */
namespace CYDAVIK.GameSdk.V1.Scenes
{
    using CYDAVIK.GameSdk.V1.Events;
    using Interfaces;
    using KrakenIoc.Core.V1.Interfaces;
    using CYDAVIK.Promises.V1.Core;
    using CYDAVIK.Promises.V1.Interfaces;
    using UnityEngine;

    public class Scene : MonoBehaviour, IScene
    {
        public event SceneCompletedHandler SceneCompleted;

        public GameObject GameObject => gameObject;

        public IScenePayload ScenePayload { get; set; }

        public IGame Game { get; set; }

        public IPromise Load()
        {
            // Game calls Setup only after this promise resolves, so a subclass can delay setup by
            // returning a pending promise from OnLoad.
            return OnLoad();
        }

        protected virtual IPromise OnLoad()
        {
            var promise = new Promise();
            // Resolved before it is returned, so a scene with no loading work sets up right after
            // Load.
            promise.Resolve();
            return promise;
        }

        public virtual void Setup()
        {

        }

        public void CompleteScene()
        {
            // Game subscribes to this event in OnSetupScene.
            if (SceneCompleted != null)
            {
                SceneCompleted(this, new SceneCompletedEventArgs());
            }
        }

        public virtual void AttachEntity(IEntity entity)
        {
            entity.Scene = this;
            // Passing false keeps the entity's local position, rotation and scale relative to the
            // scene.
            entity.Transform.SetParent(this.transform, false);
        }

        public virtual void DetachEntity(IEntity entity)
        {
            // Only entities parented directly under this scene are detached and destroyed; any
            // other entity is left as it is.
            if (entity.Transform.parent == this.transform)
            {
                entity.Scene = null;
                Destroy(entity.Transform.gameObject);
            }
        }

        public virtual void SetSettings(ISceneSettings sceneSettings)
        {

        }

        public void SetupBindings(IContainer container)
        {

        }

        public void DissolveBindings(IContainer container)
        {

        }
    }
}
