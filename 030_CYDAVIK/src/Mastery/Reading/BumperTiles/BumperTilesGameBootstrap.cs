/*
 * Registers the Bumper Tiles game's services in the IoC container, on top of the shared
 * reading-game bindings from the base bootstrap. Factories and services are bound AsSingleton, so
 * one instance is shared across the game. The controllers and views they produce are bound without
 * AsSingleton and keep the container's default lifetime. Shadows, blurts, walking and look-at each
 * follow this pairing of a singleton factory with its controller and view bindings.
 */
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Bootstraps;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    internal class BumperTilesGameBootstrap : ReadingGameBootstrap
    {
        public override void SetupBindings(IContainer container)
        {
            // Runs first so the shared bindings exist before this method adds its own, including
            // the IJsonService resolved below.
            base.SetupBindings(container);

            // common

            container.Bind<BumperTilesAudio>(new BumperTilesAudio());
            // Maps IGameDataPayload to BumperTilesGameDataPayload in the JSON service, so game
            // data is read as this game's payload type.
            container.Resolve<IJsonService>().MapInteropType<IGameDataPayload, BumperTilesGameDataPayload>();

            // audio

            container.Bind<IBumperTilesAudioManager>().To<BumperTilesAudioManager>().AsSingleton();

            // inactivity

            container.Bind<IInactivityService>().To<InactivityService>().AsSingleton();
            // The shared InactivityService is bound alongside the game-specific service, so both
            // interfaces can be resolved.
            container.Bind<IBumperTilesInactivityService>().To<BumperTilesInactivityService>().AsSingleton();

            // analytics

            container.Bind<IBumperTilesLearningAnalyticsReporter>().To<BumperTilesLearningAnalyticsReporter>().AsSingleton();

            //tiles

            container.Bind<ITileFactory>().To<TileFactory>().AsSingleton();

            //shadow

            container.Bind<IInjector>().To<Injector>().AsSingleton();
            // Singleton factory; the controller and view it builds are bound without AsSingleton.
            container.Bind<IShadowFactory>().To<ShadowFactory>().AsSingleton();
            container.Bind<IShadowController>().To<ShadowController>();
            container.Bind<IShadowView>().To<ShadowView>();

            //blurts

            container.Bind<IAnimatedTextureFactory>().To<AnimatedTextureFactory>().AsSingleton();
            container.Bind<IAnimatedTextureController>().To<AnimatedTextureController>();
            container.Bind<IAnimatedTextureView>().To<AnimatedTextureView>();

            //walking

            container.Bind<IWalkerController>().To<WalkerController>();
            container.Bind<IWalkerView>().To<WalkerView>();
            container.Bind<IWalkerUpdateService>().To<WalkerUpdateService>().AsSingleton();
            container.Bind<IWalkerFactory>().To<WalkerFactory>().AsSingleton();

            //look at

            container.Bind<ILookAtTargetController>().To<LookAtTargetController>();
            container.Bind<ILookAtTargetView>().To<LookAtTargetView>();
            container.Bind<ILookAtService>().To<LookAtService>().AsSingleton();
            container.Bind<ILookAtTargetFactory>().To<LookAtTargetFactory>().AsSingleton();
        }
    }
}
