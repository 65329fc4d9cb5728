/*
 * Registers the SoundBlaster game's services, factories, controllers, models and views with the
 * KrakenIoc container by extending the shared reading bootstrap. SetupBindings first lets the base
 * class add its own bindings, then maps each interface this game uses to a concrete class.
 * Services and factories are marked AsSingleton, so one instance is shared by every consumer. The
 * controller, model and view bindings for cards, sound sheets, blurts, boomboxes, shadows, walkers
 * and animations carry no lifetime call and use the container's default.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Bootstraps;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.SoundBlaster.Boombox;
using CYDAVIK.Mastery.Reading.SoundBlaster.Blurts;
using BlurtFactory = CYDAVIK.Mastery.Reading.SoundBlaster.Blurts.BlurtFactory;
using IBlurtFactory = CYDAVIK.Mastery.Reading.SoundBlaster.Blurts.IBlurtFactory;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameData;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld;
using CYDAVIK.Mastery.Reading.SoundBlaster.PlayerData;
using CYDAVIK.Mastery.Reading.SoundBlaster.SoundSheet;
using CYDAVIK.Mastery.Reading.SoundBlaster.Touches;
using CYDAVIK.Mastery.Reading.SoundBlaster.WordCard;

namespace CYDAVIK.Mastery.Reading.SoundBlaster {
    class SoundBlasterGameBootstrap : ReadingGameBootstrap {
        public override void SetupBindings(IContainer container) {
            base.SetupBindings(container);

            container.Bind<IGameDataService>().To<GameDataService>().AsSingleton();
            container.Bind<IReadingActivityService>().To<ReadingActivityService>().AsSingleton();
            container.Bind<IPlayerDataService>().To<PlayerDataService>().AsSingleton();
            // Unlike the other services around it, the score service has no AsSingleton, so it
            // gets the container's default lifetime rather than one shared instance.
            container.Bind<IScoreService>().To<ScoreService>();

            container.Bind<IShadowFactory>().To<ShadowFactory>().AsSingleton();

            container.Bind<IGameWorldController>().To<GameWorldController>();

            // The features from here on are bound as controller, model and view groups, with each
            // interface mapped to its concrete class.
            container.Bind<IBoomboxController>().To<BoomboxController>();
            container.Bind<IBoomboxModel>().To<BoomboxModel>();
            container.Bind<IBoomboxView>().To<BoomboxView>();

            // IBlurtFactory and BlurtFactory resolve through the using aliases to the
            // SoundBlaster.Blurts types, not to the shared Blurts namespace that is also imported.
            container.Bind<IBlurtFactory>().To<BlurtFactory>();
            container.Bind<IBlurtsGroupController>().To<BlurtsGroupController>();
            container.Bind<IBlurtController>().To<BlurtController>();
            container.Bind<IBlurtView>().To<BlurtView>();

            container.Bind<ISoundSheetController>().To<SoundSheetController>();
            container.Bind<ISoundSheetModel>().To<SoundSheetModel>();
            container.Bind<ISoundSheetView>().To<SoundSheetView>();

            container.Bind<IWordCardController>().To<WordCardController>();
            container.Bind<IWordCardModel>().To<WordCardModel>();
            container.Bind<IWordCardView>().To<WordCardView>();

            container.Bind<IShadowController>().To<ShadowController>();
            container.Bind<IShadowView>().To<ShadowView>();

            // In this group and the ones after it, the factory and service bindings are
            // singletons, while the controller and view types they sit beside are not.
            container.Bind<IAnimatedTextureFactory>().To<AnimatedTextureFactory>().AsSingleton();
            container.Bind<IAnimatedTextureController>().To<AnimatedTextureController>();
            container.Bind<IAnimatedTextureView>().To<AnimatedTextureView>();

            container.Bind<IWalkerController>().To<WalkerController>();
            container.Bind<IWalkerView>().To<WalkerView>();
            container.Bind<IWalkerUpdateService>().To<WalkerUpdateService>().AsSingleton();
            container.Bind<IWalkerFactory>().To<WalkerFactory>().AsSingleton();

            container.Bind<IRandomizedAnimationFactory>().To<RandomizedAnimationFactory>().AsSingleton();
            container.Bind<IRandomAnimationController>().To<RandomAnimationController>();
            container.Bind<IRandomAnimationView>().To<RandomAnimationView>();

            container.Bind<ILookAtTargetController>().To<LookAtTargetController>();
            container.Bind<ILookAtTargetView>().To<LookAtTargetView>();
            container.Bind<ILookAtService>().To<LookAtService>().AsSingleton();
            container.Bind<ILookAtTargetFactory>().To<LookAtTargetFactory>().AsSingleton();

            // A single camera vector resolver instance is shared by every type that depends on it.
            container.Bind<ICameraVectorResolver>().To<CameraVectorResolver>().AsSingleton();
        }
    }
}
