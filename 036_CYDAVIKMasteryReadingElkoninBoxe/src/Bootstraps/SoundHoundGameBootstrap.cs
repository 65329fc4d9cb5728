/*
 * Registers the types shared by every SoundHound game mode in the IoC container, on top of the
 * ReadingGameBootstrap bindings. The class is abstract and binds no IValidityStrategy, so each
 * subclass calls this method first and then binds its own strategy. Most entries pair an MVC
 * interface with its class, such as a controller and its view, so that MVC factories can build
 * objects from interfaces. Bindings marked AsSingleton share one instance; the rest carry no such
 * marker.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts;
using BlurtFactory = CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts.BlurtFactory;
using IBlurtFactory = CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts.IBlurtFactory;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Dogs;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.TutorialStrategies;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameWorld;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GoalBoxes;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.PlayerData;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScoreBoards;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.Touches;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Bootstraps;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bootstraps
{
    internal abstract class SoundHoundGameBootstrap: ReadingGameBootstrap
    {
        public override void SetupBindings(IContainer container)
        {
            // Base bindings are added first, so these are registered after the reading-game ones.
            base.SetupBindings(container);
            
            // Game data, tutorial resolution and player data are each shared as one instance.
            container.Bind<IGameDataService>().To<GameDataService>().AsSingleton();
            
            container.Bind<ITutorialStrategyResolver>().To<TutorialStrategyResolver>().AsSingleton();

            container.Bind<IPlayerDataService>().To<PlayerDataService>().AsSingleton();
            container.Bind<IScoreService>().To<ScoreService>();
            // IShadowFactory is what BoneController injects to build a bone's shadow;
            // ShadowController and ShadowView are bound alongside it.
            container.Bind<IShadowFactory>().To<ShadowFactory>().AsSingleton();
            container.Bind<IShadowController>().To<ShadowController>();
            container.Bind<IShadowView>().To<ShadowView>();

            container.Bind<IAnimatedTextureFactory>().To<AnimatedTextureFactory>().AsSingleton();
            container.Bind<IAnimatedTextureController>().To<AnimatedTextureController>();
            container.Bind<IAnimatedTextureView>().To<AnimatedTextureView>();

            container.Bind<IGameWorldController>().To<GameWorldController>();
            container.Bind<IIntroBonesPileController>().To<IntroBonesPileController>();
            container.Bind<IDogController>().To<DogController>();
            container.Bind<IDogView>().To<DogView>();

            container.Bind<IBlurtFactory>().To<BlurtFactory>();
            container.Bind<IBlurtsGroupController>().To<BlurtsGroupController>();
            container.Bind<IBlurtController>().To<BlurtController>();
            container.Bind<IBlurtView>().To<BlurtView>();

            // BoneFactory asks IMvcFactory for IBoneController with IBoneView, and these two
            // bindings decide that it gets BoneController and BoneView. The factory itself is not
            // a singleton, so state set through its Setup belongs only to the instance that
            // received it.
            container.Bind<IBoneFactory>().To<BoneFactory>();
            container.Bind<IBonesGroupController>().To<BonesGroupController>();
            container.Bind<IBoneController>().To<BoneController>();
            container.Bind<IBoneView>().To<BoneView>();

            container.Bind<IGoalBoxGroupController>().To<GoalBoxGroupController>();
            container.Bind<IGoalBoxController>().To<GoalBoxController>();
            container.Bind<IGoalBoxView>().To<GoalBoxView>();

            container.Bind<ICardFactory>().To<CardFactory>();
            container.Bind<ICardController>().To<CardController>();
            container.Bind<ICardView>().To<CardView>();

            container.Bind<IScoreBoardController>().To<ScoreBoardController>();
            container.Bind<IScoreBoardView>().To<ScoreBoardView>();

            container.Bind<IBlurtCelebrationController>().To<BlurtCelebrationController>();

            // Walker controllers and views have plain bindings, while the update service and the
            // factory are shared singletons.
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

            // One shared camera vector resolver for the whole game.
            container.Bind<ICameraVectorResolver>().To<CameraVectorResolver>().AsSingleton();
        }
    }
}
