/*
 * Builds entities. A GameObject gets an Entity component, or the custom type named by the payload,
 * which is then injected and bound to a scene. Next it receives each component listed in the
 * payload, and only after that does the entity's own Setup run. The promise-based Create either
 * makes an empty GameObject or loads a prefab through the content factory, instantiates it and
 * builds the entity on the copy. The synchronous Create does the same on a GameObject the caller
 * already has. Component creation is shared by both paths; when a component type or its child
 * transform cannot be found, it logs a fatal message and throws EntityCreationException.
 */
using System;

using CYDAVIK.GameSdk.V1.Entities;
using CYDAVIK.GameSdk.V1.Extensions;
using CYDAVIK.GameSdk.V1.Factories.Exceptions;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

using UnityEngine;



namespace CYDAVIK.GameSdk.V1.Factories
{
    public class EntityFactory : IEntityFactory
    {
        private readonly IGameSdkSettings _gameSdkSettings;
        private readonly IContentFactory _contentFactory;
        private IEntityComponentFactory _componentFactory;
        private readonly ILogService _logService;

        public EntityFactory(IGameSdkSettings gameSdkSettings, IContentFactory contentFactory,
            IEntityComponentFactory componentFactory, ILogService logService)
        {
            _gameSdkSettings = gameSdkSettings;
            _contentFactory = contentFactory;
            _componentFactory = componentFactory;
            _logService = logService;
        }

        /// <summary>
        /// Instantiates at the world origin with no rotation and resolves the promise before
        /// returning it, so the next Chain step gets the instance at once.
        /// </summary>
        private IPromise<GameObject> OnCreateInstance(GameObject prefab)
        {
            IPromise<GameObject> promise = new Promise<GameObject>();

            GameObject instance = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);

            promise.Resolve(instance);

            return promise;
        }

        /// <summary>
        /// The entity is attached to the scene before its components are made, and its own Setup
        /// runs after them, so Setup sees the attached components.
        /// </summary>
        private IPromise<IEntity> OnCreateEntity(GameObject instance, IScene scene,
            IEntityTypePayload entityTypePayload)
        {
            IPromise<IEntity> promise = new Promise<IEntity>();

            // A payload with no custom entity type falls back to the Entity class.
            var customEntityType = entityTypePayload.GetEntityType();

            Type type = typeof(Entity);

            if (customEntityType != null)
            {
                type = customEntityType;
            }

            // The chosen type has to be a Component that implements IEntity, or AddComponent or
            // this cast fails.
            IEntity entity = (IEntity) instance.AddComponent(type);

            _gameSdkSettings.Container.Injector.Inject(entity);

            scene.AttachEntity(entity);

            try
            {
                CreateComponentsForEntity(entityTypePayload, entity);
            }
            catch (Exception e)
            {
                promise.Fail(e);
            }

            entity.Setup(entityTypePayload.GetEntitySettings());

            promise.Resolve(entity);

            return promise;
        }

        /// <summary>
        /// Walks the payload's components in list order; a null Components list means no
        /// components. An empty ComponentPath targets the entity's own transform. Any other path is
        /// looked up below it with Transform.Find, e.g. "Visuals/Sprite".
        /// </summary>
        private void CreateComponentsForEntity(IEntityTypePayload entityTypePayload, IEntity entity)
        {
            if (entityTypePayload.Components != null)
            {
                foreach (IEntityComponentPayload entityComponentPayload in entityTypePayload.Components)
                {
                    var componentType = entityComponentPayload.GetComponentType();
                    Transform componentTransform;
                    if (!string.IsNullOrEmpty(entityComponentPayload.ComponentPath))
                    {
                        componentTransform = entity.Transform.Find(entityComponentPayload.ComponentPath);
                    }
                    else
                    {
                        componentTransform = entity.Transform;
                    }

                    if (componentType != null)
                    {
                        // Unity truthiness check. A path that matched no child leaves
                        // componentTransform null and leads to the fatal branch below.
                        if (componentTransform)
                        {
                            IEntityComponent entityComponent;

                            entityComponent =
                                TryAddComponent(componentTransform.gameObject, componentType) as IEntityComponent;

                            // If the added component does not implement IEntityComponent, the
                            // as-cast gives null and the entry is skipped without an error.
                            if (entityComponent != null)
                            {
                                IEntityComponentSettings entityComponentSettings =
                                    entityComponentPayload.GetSettings();

                                // Settings come from the payload first. If it has none but names a
                                // settings type, a new instance is made with that type's
                                // parameterless constructor. Otherwise Setup receives null.
                                if (entityComponentSettings == null && entityComponentPayload.GetSettingsType() != null)
                                {
                                    entityComponentSettings = (IEntityComponentSettings) Activator.CreateInstance(
                                        entityComponentPayload.GetSettingsType());
                                }

                                // The component is injected and attached to the entity before
                                // Setup, so its Setup can use both.
                                _gameSdkSettings.Container.Injector.Inject(entityComponent);
                                entity.AttachComponent(entityComponent);

                                entityComponent.Setup(entityComponentSettings);
                            }
                        }
                        else
                        {
                            _logService.FatalFormat(
                                "EntityFactory: Could not find transform to attach entity component type! {0}::{1} -> {2}",
                                entityTypePayload.Name,
                                entityComponentPayload.ComponentType, entityComponentPayload.ComponentPath);

                            throw new EntityCreationException(
                                string.Format(
                                    "EntityFactory: Could not find transform to attach entity component type! {0}::{1} -> {2}",
                                    entityTypePayload.Name,
                                    entityComponentPayload.ComponentType, entityComponentPayload.ComponentPath));
                        }
                    }
                    else
                    {
                        _logService.FatalFormat(
                            "EntityFactory: Could not find Type for component: {0}",
                            entityComponentPayload.ComponentType);

                        throw new EntityCreationException(string.Format(
                            "EntityFactory: Could not find Type for component: {0}",
                            entityComponentPayload.ComponentType));
                    }
                }
            }
        }

        /// <summary>
        /// When the GameObject already has this type and the type carries
        /// DisallowMultipleComponent, the existing component is returned after a fatal log. In
        /// every other case a new component is added, even if one of that type is already there.
        /// </summary>
        private Component TryAddComponent(GameObject gameObj, Type type)
        {
            var component = gameObj.GetComponent(type);

            if (component != null && component.HasAttribute<DisallowMultipleComponent>())
            {
                _logService.FatalFormat("EntityFactory: Could not add component Type: {0}", type);
            }
            else
            {
                component = gameObj.AddComponent(type);
            }

            return component;
        }


        /// <summary>
        /// Instantiates the prefab the scene's content names (a bare GameObject when the entity type
        /// names none) and makes the entity on it.
        /// </summary>
        public IPromise<IEntity> Create(IScene scene, IEntityTypePayload entityTypePayload)
        {
            if (string.IsNullOrEmpty(entityTypePayload.PrefabContentName))
            {
                // The bare GameObject takes the entity type payload's name.
                return OnCreateEntity(new GameObject(entityTypePayload.Name), scene, entityTypePayload);
            }
            // The prefab is looked up by name among the scene payload's content items. A name with
            // no match fails the promise without calling the content factory.
            IContentItemPayload prefabContentItem = scene.ScenePayload.GetFirstContentItem(entityTypePayload.PrefabContentName);
            if (prefabContentItem == null)
            {
                return Promise<IEntity>.Failed(new EntityCreationException("EntityFactory: No content item named " + entityTypePayload.PrefabContentName));
            }
            // Load, then instantiate, then build the entity, each step running after the previous
            // promise resolves.
            return _contentFactory.Load<GameObject>(prefabContentItem)
                .Chain(OnCreateInstance)
                .Chain(instance => OnCreateEntity(instance, scene, entityTypePayload));
        }

        /// <summary>
        /// Use this when you won't have a content pack to create an entity
        /// </summary>
        public IEntity Create(IScene scene, GameObject gameObject, IEntityTypePayload entityTypePayload)
        {
            // Uses the same type choice, injection and component creation as OnCreateEntity. Here
            // the scene is only assigned to entity.Scene rather than passed to AttachEntity, and a
            // failure in component creation is thrown straight to the caller.
            var customEntityType = entityTypePayload.GetEntityType();

            Type type = typeof(Entity);

            if (customEntityType != null)
            {
                type = customEntityType;
            }

            IEntity entity = (IEntity) gameObject.AddComponent(type);

            _gameSdkSettings.Container.Injector.Inject(entity);

            entity.Scene = scene;

            CreateComponentsForEntity(entityTypePayload, entity);

            entity.Setup(entityTypePayload.GetEntitySettings());

            return entity;
        }
    }
}
