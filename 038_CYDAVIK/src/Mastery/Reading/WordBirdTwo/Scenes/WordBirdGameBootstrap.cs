/*
 * Registers the WordBird Two types with the dependency container, after the shared reading
 * bindings added by the base bootstrap. Each binding maps an interface to the class the container
 * supplies for it. Most are marked AsSingleton. The tile, shadow, animated texture and walker
 * controllers and views, and the tile model, are bound without it, next to their singleton
 * factories.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Bootstraps;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Audio;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Inactivity;
using CYDAVIK.Mastery.Timeline;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay;
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Chickadee;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Cuckoo;
using CYDAVIK.Mastery.Reading.WordBirdTwo.ScoreTree;
using System;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Timeline;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Scenes
{
    internal class WordBirdGameBootstrap : ReadingGameBootstrap
    {
        /// <summary>
        /// base.SetupBindings runs first, so the shared reading bindings are registered before the
        /// game's own.
        /// </summary>
        public override void SetupBindings(IContainer container)
        {
            base.SetupBindings(container);

            // Word Bird Object Bindings
                container.Bind<IWordBirdScoreService>().To<WordBirdScoreService>().AsSingleton();

                // The world, bird house, Elkonin box, score tree, swing, chickadee and cuckoo each
                // get a controller and a view binding, all marked AsSingleton.
                container.Bind<IWordBirdWorldController>().To<WordBirdWorldController>().AsSingleton();
                container.Bind<IWordBirdWorldView>().To<WordBirdWorldView>().AsSingleton();

                container.Bind<ITileFactory>().To<TileFactory>().AsSingleton();
                // The tile controller, model and view omit AsSingleton, so unlike TileFactory they
                // are not requested as a single shared instance.
                container.Bind<ITileController>().To<TileController>();
                container.Bind<IWordBirdTileModel>().To<WordBirdTileModel>();
                container.Bind<ITileView>().To<TileView>();

                // IInjector is also bound here, as a singleton of Injector.
                container.Bind<IInjector>().To<Injector>().AsSingleton();
                container.Bind<IBirdHouseController>().To<BirdHouseController>().AsSingleton();
                container.Bind<IBirdHouseView>().To<BirdHouseView>().AsSingleton();
                container.Bind<IElkoninBoxController>().To<ElkoninBoxController>().AsSingleton();
                container.Bind<IElkoninBoxView>().To<ElkoninBoxView>().AsSingleton();

                container.Bind<IScoreTreeController>().To<ScoreTreeController>().AsSingleton();
                container.Bind<IScoreTreeView>().To<ScoreTreeView>().AsSingleton();
                container.Bind<IChickadeeController>().To<ChickadeeController>().AsSingleton();
                container.Bind<IChickadeeView>().To<ChickadeeView>().AsSingleton();
                container.Bind<ICuckooController>().To<CuckooController>().AsSingleton();
                container.Bind<ICuckooView>().To<CuckooView>().AsSingleton();
                
                container.Bind<IScoreTreeSwingController>().To<ScoreTreeSwingController>().AsSingleton();
                container.Bind<IScoreTreeSwingView>().To<ScoreTreeSwingView>().AsSingleton();

                container.Bind<IShadowFactory>().To<ShadowFactory>().AsSingleton();
                // Like the tile types, the shadow controller and view are bound without
                // AsSingleton, while ShadowFactory is a singleton.
                container.Bind<IShadowController>().To<ShadowController>();
                container.Bind<IShadowView>().To<ShadowView>();

                // The analytics reporter and the audio manager are singletons, so every consumer
                // receives the same instance.
                container.Bind<IWordBirdLearningAnalyticsReporter>().To<WordBirdLearningAnalyticsReporter>().AsSingleton();
           
                container.Bind<IWordBirdAudioManager>().To<WordBirdAudioManager>().AsSingleton();

            // Animated Texture Bindings
                container.Bind<IAnimatedTextureFactory>().To<AnimatedTextureFactory>().AsSingleton();
                // The animated texture controller and view are bound without AsSingleton, unlike
                // their factory.
                container.Bind<IAnimatedTextureController>().To<AnimatedTextureController>();
                container.Bind<IAnimatedTextureView>().To<AnimatedTextureView>();
            
            // Walker Bindings
                container.Bind<IWalkerController>().To<WalkerController>();
                // The walker controller and view are bound without AsSingleton, while the update
                // service and the factory are singletons.
                container.Bind<IWalkerView>().To<WalkerView>();
                container.Bind<IWalkerUpdateService>().To<WalkerUpdateService>().AsSingleton();
                container.Bind<IWalkerFactory>().To<WalkerFactory>().AsSingleton();
            
            // Inactivity Service
                container.Bind<IWordBirdInactivityService>().To<WordBirdInactivityService>().AsSingleton();

            // Timeline Bindings
                container.Bind<ITimelineCreatorFactory>().To<TimelineCreatorFactory>().AsSingleton();
                // Timeline setup uses the WordBird-specific decoder, alongside the shared timeline
                // creator factory, dynamic tile manager, timeline manager and tileset service.
                container.Bind<ITimelineSetupDecoder>().To<WordBirdTimelineDecoder>().AsSingleton();
                container.Bind<ITimelineDynamicTileManager>().To<TimelineDynamicTileManager>().AsSingleton();
                container.Bind<ITimelineManager>().To<TimelineManager>().AsSingleton();
                container.Bind<ITilesetService>().To<TilesetService>().AsSingleton();
            
            // Service Bindings
                container.Bind<IWordBirdRoundManager>().To<WordBirdRoundManager>().AsSingleton();
                // The round manager and the tile asset manager complete the game's singleton
                // services.
                container.Bind<IWordBirdTileAssetManager>().To<WordBirdTileAssetManager>().AsSingleton();

        }
    }
}
