/*
 * Registers the game SDK with the IoC container. It first resolves the JSON service and maps each
 * payload interface to its concrete class. It then binds the factories and game services, all as
 * singletons.
 */
using CYDAVIK.GameSdk.V1.Core;
using CYDAVIK.GameSdk.V1.Factories;
using CYDAVIK.GameSdk.V1.Games;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Payloads;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;

namespace CYDAVIK.GameSdk.V1.Bootstrap
{
    public class GameSdkBootstrap : IBootstrap
    {
        public void SetupBindings(IContainer container)
        {
            // Relies on IJsonService already being resolvable from the container when
            // SetupBindings runs, so any bootstrap that binds it must run earlier.
            var jsonService = container.Resolve<IJsonService>();
            
            // Each mapping pairs a payload interface with the concrete class the JSON service
            // should use for it. A payload interface added later needs its own line here.
            jsonService.MapInteropType<IContentSetPayload, ContentSetPayload>();
            jsonService.MapInteropType<IContentItemPayload, ContentItemPayload>();
            jsonService.MapInteropType<IGamePayload, GamePayload>();
            jsonService.MapInteropType<IScenePayload, ScenePayload>();
            jsonService.MapInteropType<IEntityComponentPayload, EntityComponentPayload>();
            jsonService.MapInteropType<IEntityTypePayload, EntityTypePayload>();
            jsonService.MapInteropType<IPlayerPropertyPayload, PlayerPropertyPayload>();
            jsonService.MapInteropType<IPlayerPropertiesPayload, PlayerPropertiesPayload>();
            
            // AsSingleton makes every Resolve of the interface return one shared instance, so
            // factories and services must not hold per-game state that should start fresh.
            container.Bind<IGameFactory>().To<GameFactory>().AsSingleton();
            container.Bind<ISceneFactory>().To<SceneFactory>().AsSingleton();
            container.Bind<IEntityFactory>().To<EntityFactory>().AsSingleton();
            container.Bind<IEntityComponentFactory>().To<EntityComponentFactory>().AsSingleton();
            container.Bind<IContentFactory>().To<ContentFactory>().AsSingleton();
            
            container.Bind<IGameTransitionService>().To<GameTransitionService>().AsSingleton();
            container.Bind<IGameSdkSettings>().To<GameSdkSettings>().AsSingleton();
            container.Bind<IPlayerProperties>().To<PlayerProperties>().AsSingleton();
            container.Bind<IActiveGameResolver>().To<ActiveGameResolver>().AsSingleton();
        }
    }
}
