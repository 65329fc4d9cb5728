/*
 * Registers the game's services with the dependency container, on top of the shared reading-game
 * bindings from the base class. Data and activity services, the player data service, the shadow
 * factory and several factories and update services are bound with AsSingleton. The controllers,
 * views, models and the score service are bound without it. Components grouped by feature (blurts,
 * pinball machine, helping hand, shadows, animated textures, walkers, random animation, look-at)
 * are bound as controller, view and, where present, model interfaces, each mapped to its
 * implementation.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Bootstraps;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using BlurtFactory = CYDAVIK.Mastery.Reading.SlimeTime.Blurts.BlurtFactory;
using IBlurtFactory = CYDAVIK.Mastery.Reading.SlimeTime.Blurts.IBlurtFactory;
using CYDAVIK.Mastery.Reading.SlimeTime.GameData;
using CYDAVIK.Mastery.Reading.SlimeTime.GameWorld;
using CYDAVIK.Mastery.Reading.SlimeTime.HelpingHand;
using CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine;
using CYDAVIK.Mastery.Reading.SlimeTime.PlayerData;
using CYDAVIK.Mastery.Reading.SlimeTime.Touches;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime
{
    internal class SlimeTimeGameBootstrap : ReadingGameBootstrap
    {
        public override void SetupBindings(IContainer container)
        {
            // Base bindings are registered first, and the game-specific ones are added after them.
            base.SetupBindings(container);

            container.Bind<IGameDataService>().To<GameDataService>().AsSingleton();
            container.Bind<IReadingActivityService>().To<ReadingActivityService>().AsSingleton();

            // PlayerDataService holds the current level and round. Its AsSingleton binding asks
            // the container for one shared instance, so every consumer sees the same round
            // position.
            container.Bind<IPlayerDataService>().To<PlayerDataService>().AsSingleton();
            // This binding has no AsSingleton call, unlike the player data service above.
            // ScoreService keeps score and attempts in instance fields, so whether those are
            // shared depends on how the container resolves this binding.
            container.Bind<IScoreService>().To<ScoreService>();

            container.Bind<IShadowFactory>().To<ShadowFactory>().AsSingleton();

            container.Bind<IGameWorldController>().To<GameWorldController>();

            // BlurtFactory and IBlurtFactory come from the SlimeTime namespace through the using
            // aliases at the top. The aliases keep them separate from the shared Blurts namespace.
            container.Bind<IBlurtFactory>().To<BlurtFactory>();
            container.Bind<IBlurtsGroupController>().To<BlurtsGroupController>();
            container.Bind<IBlurtController>().To<BlurtController>();
            container.Bind<IBlurtView>().To<BlurtView>();

            // The pinball machine is bound as a controller, model and view.
            container.Bind<IPinballMachineController>().To<PinballMachineController>();
            container.Bind<IPinballMachineModel>().To<PinballMachineModel>();
            container.Bind<IPinballMachineView>().To<PinballMachineView>();

            container.Bind<IHelpingHandController>().To<HelpingHandController>();
            container.Bind<IHelpingHandModel>().To<HelpingHandModel>();
            container.Bind<IHelpingHandView>().To<HelpingHandView>();

            // ShadowFactory is bound as a singleton above; its controller and view are bound here
            // without AsSingleton.
            container.Bind<IShadowController>().To<ShadowController>();
            container.Bind<IShadowView>().To<ShadowView>();

            // Animated Texture
            container.Bind<IAnimatedTextureFactory>().To<AnimatedTextureFactory>().AsSingleton();
            container.Bind<IAnimatedTextureController>().To<AnimatedTextureController>();
            container.Bind<IAnimatedTextureView>().To<AnimatedTextureView>();

            // Walker
            container.Bind<IWalkerController>().To<WalkerController>();
            container.Bind<IWalkerView>().To<WalkerView>();
            // The walker update service and walker factory are singletons, while each walker's
            // controller and view binding is not.
            container.Bind<IWalkerUpdateService>().To<WalkerUpdateService>().AsSingleton();
            container.Bind<IWalkerFactory>().To<WalkerFactory>().AsSingleton();

            // Animation
            container.Bind<IRandomizedAnimationFactory>().To<RandomizedAnimationFactory>().AsSingleton();
            container.Bind<IRandomAnimationController>().To<RandomAnimationController>();
            container.Bind<IRandomAnimationView>().To<RandomAnimationView>();

            // LookAt
            container.Bind<ILookAtTargetController>().To<LookAtTargetController>();
            container.Bind<ILookAtTargetView>().To<LookAtTargetView>();
            // The look-at service and factory are singletons; their target controller and view are
            // not.
            container.Bind<ILookAtService>().To<LookAtService>().AsSingleton();
            container.Bind<ILookAtTargetFactory>().To<LookAtTargetFactory>().AsSingleton();

            // Touch
            container.Bind<ICameraVectorResolver>().To<CameraVectorResolver>().AsSingleton();
        }
    }
}
