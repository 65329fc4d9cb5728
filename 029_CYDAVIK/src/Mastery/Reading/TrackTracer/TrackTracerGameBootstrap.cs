/*
 * Registers the track tracer game's services, MVC triads and factories with the IoC container, on
 * top of the shared reading bindings.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Bootstraps;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.TrackTracer.GameData;
using CYDAVIK.Mastery.Reading.TrackTracer.GameWorld;
using CYDAVIK.Mastery.Reading.TrackTracer.HelpingHand;
using CYDAVIK.Mastery.Reading.SoundBlaster.Touches;

namespace CYDAVIK.Mastery.Reading.TrackTracer
{
    internal class TrackTracerGameBootstrap : ReadingGameBootstrap
    {
        #region Public function
        public override void SetupBindings(IContainer container)
        {
            // Runs the shared reading bindings first, so any binding made below for the same
            // interface is added afterwards.
            base.SetupBindings(container);

            //Data Services
            container.Bind<IGameDataService>().To<GameDataService>().AsSingleton();

            //Utilities
            container.Bind<IShadowFactory>().To<ShadowFactory>().AsSingleton();

            //Mono Behaviours
            container.Bind<IGameWorldController>().To<GameWorldController>();
            // Helping-hand controller, model and view are bound as a set matching the Controller
            // base's model and view type arguments; like the other component bindings here, they
            // are registered without AsSingleton, unlike the services and factories.
            container.Bind<IHelpingHandController>().To<HelpingHandController>();
            container.Bind<IHelpingHandModel>().To<HelpingHandModel>();
            container.Bind<IHelpingHandView>().To<HelpingHandView>();
            container.Bind<IShadowController>().To<ShadowController>();
            container.Bind<IShadowView>().To<ShadowView>();

            // Each factory is a singleton while the controllers and views it works with are plain
            // bindings.
            container.Bind<IAnimatedTextureFactory>().To<AnimatedTextureFactory>().AsSingleton();
            container.Bind<IAnimatedTextureController>().To<AnimatedTextureController>();
            container.Bind<IAnimatedTextureView>().To<AnimatedTextureView>();

            container.Bind<IRandomizedAnimationFactory>().To<RandomizedAnimationFactory>().AsSingleton();
            container.Bind<IRandomAnimationController>().To<RandomAnimationController>();
            container.Bind<IRandomAnimationView>().To<RandomAnimationView>();

            //Resolvers
            container.Bind<ICameraVectorResolver>().To<CameraVectorResolver>().AsSingleton();

            // PlayerDataService receives IGameDataService through its [Inject] field, which is
            // bound as a singleton above.
            container.Bind<CYDAVIK.Mastery.Reading.TrackTracer.PlayerData.IPlayerDataService>().To<CYDAVIK.Mastery.Reading.TrackTracer.PlayerData.PlayerDataService>().AsSingleton();
        }
        #endregion
    }
}
