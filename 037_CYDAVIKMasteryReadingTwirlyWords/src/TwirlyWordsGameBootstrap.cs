/*
 * Extends the shared reading-game bootstrap: the base bindings are set up first, then this game's
 * payload mapping and services are added on top. The factories, update services and inactivity
 * service are bound AsSingleton. The shadow, animated-texture and walker controllers and views are
 * not.
 */
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Bootstraps;
using CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    /// <summary>
    /// Registers what this game's classes ask for on top of the shared reading-game bindings; the
    /// audio data is bound by the gameplay controller once it is loaded.
    /// </summary>
    internal class TwirlyWordsGameBootstrap : ReadingGameBootstrap
    {
        public override void SetupBindings(IContainer container)
        {
            // Runs before the game's own bindings, which are registered on top of the shared set.
            base.SetupBindings(container);

            // Maps the IGameDataPayload interface to TwirlyWordsGameDataPayload in the JSON
            // service, so the payload interface is tied to this game's concrete class.
            container.Resolve<IJsonService>().MapInteropType<IGameDataPayload, TwirlyWordsGameDataPayload>();
            container.Bind<ITwirlyWordsInactivityService>().To<TwirlyWordsInactivityService>().AsSingleton();
            container.Bind<IDiscoLightUpdateService>().To<DiscoLightUpdateService>().AsSingleton();

            // tiles, with their shadows, animated textures and walkers
            container.Bind<ITileFactory>().To<TileFactory>().AsSingleton();
            container.Bind<IShadowFactory>().To<ShadowFactory>().AsSingleton();
            // Unlike their factories, shadow controllers and views are bound without AsSingleton,
            // as are the texture and walker pairs below.
            container.Bind<IShadowController>().To<ShadowController>();
            container.Bind<IShadowView>().To<ShadowView>();
            container.Bind<IAnimatedTextureFactory>().To<AnimatedTextureFactory>().AsSingleton();
            container.Bind<IAnimatedTextureController>().To<AnimatedTextureController>();
            container.Bind<IAnimatedTextureView>().To<AnimatedTextureView>();
            container.Bind<IWalkerController>().To<WalkerController>();
            container.Bind<IWalkerView>().To<WalkerView>();
            container.Bind<IWalkerUpdateService>().To<WalkerUpdateService>().AsSingleton();
            container.Bind<IWalkerFactory>().To<WalkerFactory>().AsSingleton();
        }
    }
}
