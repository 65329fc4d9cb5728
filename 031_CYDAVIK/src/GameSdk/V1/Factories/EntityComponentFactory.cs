/*
 * Adds, finds or resolves components on GameObjects and runs dependency injection on each one
 * through the container held in the SDK settings. The GameObject-level methods do the add or
 * lookup plus the injection. The entity-level overloads build on them, then assign the owning
 * entity and call Setup with the optional settings, in that order, so Setup can rely on Entity
 * being set. ResolveComponent asks the container for the object tied to a GameObject instead of
 * adding one.
 */
using CYDAVIK.GameSdk.V1.Extensions;
using CYDAVIK.GameSdk.V1.Interfaces;

using UnityEngine;

using Object = System.Object;

namespace CYDAVIK.GameSdk.V1.Factories
{
    public class EntityComponentFactory : IEntityComponentFactory
    {
        private readonly IGameSdkSettings _gameSdkSettings;

        public EntityComponentFactory(IGameSdkSettings gameSdkSettings)
        {
            _gameSdkSettings = gameSdkSettings;
        }

        /// <summary>
        /// Injection runs right after AddComponent, before the caller gets the component. On an
        /// active GameObject, Unity can run Awake inside AddComponent, so Awake cannot rely on
        /// injected members.
        /// </summary>
        public T AddComponent<T>(GameObject gameObject)
            where T : Component
        {
            T component = gameObject.AddComponent<T>();
            _gameSdkSettings.Container.Injector.Inject(component);

            return component;
        }

        public T GetOrAddComponent<T>(GameObject gameObject)
            where T : Component
        {
            T component = gameObject.GetComponent<T>();

            // A component is added only when GetComponent finds none.
            if (component == null)
            {
                component = AddComponent<T>(gameObject);
            }

            _gameSdkSettings.Container.Injector.Inject(component);

            return component;
        }

        /// <summary>
        /// When no settings are passed, Setup receives null, so the component has to accept null.
        /// </summary>
        public T AddComponent<T>(IEntity entity, IEntityComponentSettings settings = null)
            where T : Component, IEntityComponent
        {
            T component = AddComponent<T>(entity.GameObject);
            component.Entity = entity;
            component.Setup(settings);

            return component;
        }

        public T GetOrAddComponent<T>(IEntity entity, IEntityComponentSettings settings = null)
            where T : Component, IEntityComponent
        {
            T component = GetOrAddComponent<T>(entity.GameObject);
            component.Entity = entity;
            component.Setup(settings);

            return component;
        }

        public T GetOrAddComponentOnChild<T>(IEntity entity, string childTransformPath,
            IEntityComponentSettings settings = null)
            where T : Component, IEntityComponent
        {
            return GetOrAddComponentOnChild<T>(entity, entity.GameObject, childTransformPath, settings);
        }

        /// <summary>
        /// childTransformPath is resolved below rootGameObject with Transform.Find, which accepts
        /// slash-separated paths such as "Body/Head". When no child matches, nothing is added and
        /// null is returned.
        /// </summary>
        public T GetOrAddComponentOnChild<T>(IEntity entity, GameObject rootGameObject, string childTransformPath,
            IEntityComponentSettings settings = null)
            where T : Component, IEntityComponent
        {
            var foundTransform = rootGameObject.transform.Find(childTransformPath);

            if (foundTransform != null)
            {
                var component = GetOrAddComponent<T>(foundTransform.gameObject);
                component.Entity = entity;
                component.Setup(settings);

                return component;
            }

            return null;
        }

        /// <summary>
        /// This overload has no Component constraint, so T can be any type the container resolves
        /// for the GameObject. The result is injected before it is returned.
        /// </summary>
        public T ResolveComponent<T>(GameObject gameObject)
        {
            T component = _gameSdkSettings.Container.Resolve<T>(gameObject);

            _gameSdkSettings.Container.Injector.Inject(component);

            return component;
        }

        /// <summary>
        /// Same resolve-and-inject as above, then the entity is assigned before Setup runs.
        /// </summary>
        public T ResolveComponent<T>(IEntity entity, IEntityComponentSettings settings = null)
            where T : IEntityComponent
        {
            T component = _gameSdkSettings.Container.Resolve<T>(entity.GameObject);

            _gameSdkSettings.Container.Injector.Inject(component);

            component.Entity = entity;
            component.Setup(settings);

            return component;
        }
    }
}
