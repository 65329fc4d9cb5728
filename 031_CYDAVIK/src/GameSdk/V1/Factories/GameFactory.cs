/*
 * Builds the root game object from a game payload, given either as JSON or as an object. The
 * payload's GameFormat picks a setup strategy for the GameObject, and the payload's game type, or
 * the Game class, is added to it as a component. The new game is published to the active game
 * resolver. Bootstrap types then run on the container before the game is injected and set up, so
 * anything they add to the container is present for that injection and for Setup.
 */
using System;

using CYDAVIK.GameSdk.V1.Factories.Exceptions;
using CYDAVIK.GameSdk.V1.Factories.Strategies;
using CYDAVIK.GameSdk.V1.Games;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Payloads;

using CYDAVIK.GameSdk.V1.Utilities;

using CYDAVIK.JsonServices.V1.Interfaces;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;


namespace CYDAVIK.GameSdk.V1.Factories
{
    public class GameFactory : IGameFactory
    {
        private readonly IGameSdkSettings _gameSdkSettings;
        private readonly IJsonService _jsonService;
        private readonly IActiveGameResolver _activeGameResolver;

        public bool ShouldLog { get; set; }

        public GameFactory(IGameSdkSettings gameSdkSettings, IJsonService jsonService, IActiveGameResolver activeGameResolver)
        {
            _gameSdkSettings = gameSdkSettings;
            _jsonService = jsonService;
            _activeGameResolver = activeGameResolver;
        }

        public IGame Create(string json)
        {
            // The JSON is deserialized into the concrete GamePayload class and passed to the
            // payload overload.
            var gamePayload = _jsonService.Deserialize<GamePayload>(json);

            return Create(gamePayload);
        }

        public IGame Create(IGamePayload gamePayload)
        {
            GameObject instance = null;
            
            // Only the exact string "Canvas" picks the canvas strategy; any other value, including
            // null, falls to the default and gets a plain GameObject.
            switch (gamePayload.GameFormat)
            {
                case "Canvas":
                    instance = new CanvasGameSetupStrategy().Setup(gamePayload);
                    break;
                default:
                    instance = new GenericGameSetupStrategy().Setup(gamePayload);
                    break;
            }

            Type type = gamePayload.GetGameType();

            // A named type that cannot be found throws, while an empty or null GameType falls back
            // to Game.
            if (type == null)
            {
                if (!String.IsNullOrEmpty(gamePayload.GameType))
                {
                    throw new GameCreationException("Could not find Game type of: " + gamePayload.GameType);
                }

                type = typeof(Game);
            }

            IGame gameInstance = (IGame) instance.AddComponent(type);
            
            gameInstance.GamePayload = gamePayload;
            // Published before bootstrapping and injection, so code run during those steps can
            // already reach the game through the resolver.
            _activeGameResolver.Game = gameInstance;

            FindAndBoostrap(gamePayload);
            
            _gameSdkSettings.Container.Injector.Inject(gameInstance);
            gameInstance.Setup(gamePayload.GetGameSettings());

            return gameInstance;
        }

        private void FindAndBoostrap(IGamePayload payload)
        {
            if (payload.BootstrapTypes != null)
            {
                foreach (var bootstrapType in payload.BootstrapTypes)
                {
                    // Names that match no type in the searched assemblies are skipped without an
                    // error.
                    var type = TypeLookupUtilities.FindTypeInAssemblies(bootstrapType);
                    if (type != null)
                    {
                        _gameSdkSettings.Container.Bootstrap(type);
                    }
                }
            }
        }
    }
}
