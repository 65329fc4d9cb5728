using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameData;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameWorld;
using CYDAVIK.Mastery.Reading.ReadingWithNano.HelpingHand;
using CYDAVIK.Mastery.Reading.ReadingWithNano.PlayerData;
using CYDAVIK.Mastery.Reading.ReadingWithNano.Touches;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Bootstraps;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano
{
    /// <summary>
    /// This class is used for setting up IoC
    /// </summary>
    internal class ReadingWithNanoGameBootstrap : ReadingGameBootstrap
    {
        /// <summary>
        /// Registers the Reading With Nano services, factories and model–controller–view types on
        /// top of the shared reading bindings. Services and factories are marked AsSingleton, so
        /// every consumer shares one instance. Controllers, models and views are bound without it.
        /// The base call comes first, so the shared bindings are registered before these
        /// game-specific ones.
        /// </summary>
        public override void SetupBindings(IContainer container)
        {
            base.SetupBindings(container);

            //---------------------------
            // Bind Services
            //---------------------------
            container.Bind<IGameDataService>().To<GameDataService>().AsSingleton();
            // Shared as a singleton, so all consumers see the same activity state.
            container.Bind<IReadingActivityService>().To<ReadingActivityService>().AsSingleton();

            //---------------------------
            // Bind Factories
            //---------------------------
            container.Bind<IShadowFactory>().To<ShadowFactory>().AsSingleton();

            //---------------------------
            // Bind Controllers
            //---------------------------
            container.Bind<IGameWorldController>().To<GameWorldController>();
            // Sits among the controllers but, like the other factories, is a singleton.
            container.Bind<ITileFactory>().To<TileFactory>().AsSingleton();

            // The helping hand controller, model and view are bound as a group, with no singleton
            // marking.
            container.Bind<IHelpingHandController>().To<HelpingHandController>();
            container.Bind<IHelpingHandModel>().To<HelpingHandModel>();
            container.Bind<IHelpingHandView>().To<HelpingHandView>();

            // The shadow pair has no model binding here, unlike the helping hand.
            container.Bind<IShadowController>().To<ShadowController>();
            container.Bind<IShadowView>().To<ShadowView>();

            // Each animation feature follows the same pattern: a singleton factory plus
            // non-singleton controller and view bindings.
            container.Bind<IAnimatedTextureFactory>().To<AnimatedTextureFactory>().AsSingleton();
            container.Bind<IAnimatedTextureController>().To<AnimatedTextureController>();
            container.Bind<IAnimatedTextureView>().To<AnimatedTextureView>();

            container.Bind<IRandomizedAnimationFactory>().To<RandomizedAnimationFactory>().AsSingleton();
            container.Bind<IRandomAnimationController>().To<RandomAnimationController>();
            container.Bind<IRandomAnimationView>().To<RandomAnimationView>();

            container.Bind<IWalkerController>().To<WalkerController>();
            container.Bind<IWalkerView>().To<WalkerView>();
            // The walker update service and factory are singletons, so all walkers go through the
            // same instances.
            container.Bind<IWalkerUpdateService>().To<WalkerUpdateService>().AsSingleton();
            container.Bind<IWalkerFactory>().To<WalkerFactory>().AsSingleton();

            // The camera vector resolver is bound as a singleton.
            container.Bind<ICameraVectorResolver>().To<CameraVectorResolver>().AsSingleton();
            // A singleton is needed here because the current round index lives in this service,
            // and every consumer must read the same progress.
            container.Bind<IPlayerDataService>().To<PlayerDataService>().AsSingleton();
        }
    }
}
