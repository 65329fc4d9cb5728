/*
 * Wires the WordBird game into an IoC container by mapping interfaces to concrete types, on top of
 * the shared reading-game bindings from the base bootstrap. Services and factories that hold
 * game-wide state are marked AsSingleton, so every consumer resolving them receives one shared
 * instance. Each on-screen feature is registered as a controller, model and view group without
 * AsSingleton, leaving those at the container's default lifetime. The method only registers
 * mappings; nothing is built until something resolves an interface from the container.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Bootstraps;
using CYDAVIK.Mastery.Reading.WordBird.GameData;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.WordBird.PlayerData;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;
using CYDAVIK.Mastery.Reading.WordBird.WordTile;
using CYDAVIK.Mastery.Reading.WordBird.HelpingHand;
using CYDAVIK.Mastery.Reading.WordBird.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBird.ScoreTree;
using CYDAVIK.Mastery.Reading.WordBird.Chickadee;
using CYDAVIK.Mastery.Reading.WordBird.Cuckoo;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.WordBird.Touches;
namespace CYDAVIK.Mastery.Reading.WordBird
{
    internal class WordBirdGameBootstrap : ReadingGameBootstrap
    {
        public override void SetupBindings(IContainer container)
        {
            // Adds the inherited ReadingGameBootstrap bindings first, so WordBird's own
            // registrations below are layered on that shared set.
            base.SetupBindings(container);
            
            container.Bind<IGameDataService>().To<GameDataService>().AsSingleton();
            container.Bind<IReadingActivityService>().To<ReadingActivityService>().AsSingleton();
            container.Bind<IPlayerDataService>().To<PlayerDataService>().AsSingleton();   
            // ScoreService, unlike the neighbouring services, has no AsSingleton, so separate
            // resolutions are not guaranteed to share one instance.
            container.Bind<IScoreService>().To<ScoreService>();
            container.Bind<IShadowFactory>().To<ShadowFactory>().AsSingleton();
            container.Bind<IGameWorldController>().To<GameWorldController>();
            container.Bind<IWordBirdTileFactory>().To<WordBirdTileFactory>().AsSingleton();

            // Helping hand, bird house, score tree, chickadee, word tile and cuckoo each follow
            // the same controller, model and view pattern, none marked singleton.
            container.Bind<IHelpingHandController>().To<HelpingHandController>();
            container.Bind<IHelpingHandModel>().To<HelpingHandModel>();
            container.Bind<IHelpingHandView>().To<HelpingHandView>();

            container.Bind<IBirdHouseController>().To<BirdHouseController>();
            container.Bind<IBirdHouseModel>().To<BirdHouseModel>();
            container.Bind<IBirdHouseView>().To<BirdHouseView>();

            container.Bind<IScoreTreeController>().To<ScoreTreeController>();
            container.Bind<IScoreTreeModel>().To<ScoreTreeModel>();
            container.Bind<IScoreTreeView>().To<ScoreTreeView>();

            container.Bind<IChickadeeController>().To<ChickadeeController>();
            container.Bind<IChickadeeModel>().To<ChickadeeModel>();
            container.Bind<IChickadeeView>().To<ChickadeeView>();

            container.Bind<IWordTileController>().To<WordTileController>();
            container.Bind<IWordTileModel>().To<WordTileModel>();
            container.Bind<IWordTileView>().To<WordTileView>();

            container.Bind<ICuckooController>().To<CuckooController>();
            container.Bind<ICuckooModel>().To<CuckooModel>();
            container.Bind<ICuckooView>().To<CuckooView>();

            // Shadows get a controller and a view but no model; instances are produced through the
            // singleton ShadowFactory bound above.
            container.Bind<IShadowController>().To<ShadowController>();
            container.Bind<IShadowView>().To<ShadowView>();

            // The factory is shared, while each animated texture's controller and view use the
            // container's default lifetime.
            container.Bind<IAnimatedTextureFactory>().To<AnimatedTextureFactory>().AsSingleton();
            container.Bind<IAnimatedTextureController>().To<AnimatedTextureController>();
            container.Bind<IAnimatedTextureView>().To<AnimatedTextureView>();

            // Walkers pair per-object controller and view bindings with a shared update service
            // and factory that serve all of them.
            container.Bind<IWalkerController>().To<WalkerController>();
            container.Bind<IWalkerView>().To<WalkerView>();            
            container.Bind<IWalkerUpdateService>().To<WalkerUpdateService>().AsSingleton();
            container.Bind<IWalkerFactory>().To<WalkerFactory>().AsSingleton();
            container.Bind<IRandomizedAnimationFactory>().To<RandomizedAnimationFactory>().AsSingleton();
            container.Bind<IRandomAnimationController>().To<RandomAnimationController>();
            container.Bind<IRandomAnimationView>().To<RandomAnimationView>();
            // Look-at targets follow the same split: a controller and view for each target, plus
            // one shared service and factory.
            container.Bind<ILookAtTargetController>().To<LookAtTargetController>();
            container.Bind<ILookAtTargetView>().To<LookAtTargetView>();
            container.Bind<ILookAtService>().To<LookAtService>().AsSingleton();
            container.Bind<ILookAtTargetFactory>().To<LookAtTargetFactory>().AsSingleton();
            container.Bind<ICameraVectorResolver>().To<CameraVectorResolver>().AsSingleton();
        }
    }
}
