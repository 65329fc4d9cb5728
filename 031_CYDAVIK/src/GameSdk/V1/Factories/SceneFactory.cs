/*
 * Creates a scene GameObject shaped by the owning game's format and adds the payload's scene type,
 * or the Scene class, to it. The scene is then injected, and the payload and its settings are
 * applied. The promise is resolved before it is returned. A payload naming an unknown scene type
 * throws SceneCreationException from Create instead of failing the promise.
 */
using System;

using CYDAVIK.GameSdk.V1.Factories.Exceptions;
using CYDAVIK.GameSdk.V1.Factories.Strategies;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

using JetBrains.Annotations;
using UnityEngine;

// ReSharper disable InconsistentNaming

namespace CYDAVIK.GameSdk.V1.Factories
{
    public class SceneFactory : ISceneFactory
    {
        private readonly IGameSdkSettings _gameSdkSettings;

        public bool ShouldLog { get; set; }


        public SceneFactory(IGameSdkSettings gameSdkSettings)
        {
            _gameSdkSettings = gameSdkSettings;
        }


        public IPromise<IScene> Create(IGame game, IScenePayload scenePayload)
        {
            GameObject instance = null;
            
            // Keyed on the game's format rather than the scene payload, so each scene is built the
            // same way as its game.
            switch (game.GamePayload.GameFormat)
            {
                case "Canvas":
                    instance = new CanvasSceneSetupStrategy().Setup(game, scenePayload);
                    break;
                default:
                    instance = new GenericSceneSetupStrategy().Setup(game, scenePayload);
                    break;
            }

            return OnCreate(instance, scenePayload);
        }


        private IPromise<IScene> OnCreate(GameObject instance, IScenePayload scenePayload)
        {
            IPromise<IScene> promise = new Promise<IScene>();

            var type = scenePayload.GetSceneType();

            if (type == null)
            {
                if (!String.IsNullOrEmpty(scenePayload.SceneType))
                {
                    throw new SceneCreationException("Cannot find Scene type of: " + scenePayload.SceneType);
                }

                type = typeof(Scenes.Scene);
            }


            IScene scene = (IScene)instance.AddComponent(type);

            _gameSdkSettings.Container.Injector.Inject(scene);

            // The payload and settings are applied after injection, so SetSettings can use
            // injected members.
            scene.ScenePayload = scenePayload;
            scene.SetSettings(scenePayload.GetSceneSettings());

            promise.Resolve(scene);

            return promise;
        }
    }
}
