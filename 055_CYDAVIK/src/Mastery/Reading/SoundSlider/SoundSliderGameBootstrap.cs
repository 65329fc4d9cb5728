/*
 * Registers the sound slider game's services in the IoC container on top of the shared
 * reading-game bindings. Interfaces for audio, fading, game data, inactivity and analytics are
 * mapped to concrete classes. So are the blurt, tile, shadow, animated texture, walker and disco
 * light helpers. The JSON service is told to deserialize the generic game data payload as the
 * sound slider payload.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Bootstraps;
using CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.JsonServices.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SoundSlider {
    internal class SoundSliderGameBootstrap : ReadingGameBootstrap {
        public override void SetupBindings(IContainer container) {
            base.SetupBindings(container);
            // Registers one pre-built SoundSliderAudio instance rather than a type mapping.
            container.Bind<SoundSliderAudio>(new SoundSliderAudio());
			
            // Resolves IJsonService while bindings are still being set up, so that service must
            // already be bound when this line runs; base.SetupBindings is called before it.
            container.Resolve<IJsonService>().MapInteropType<IGameDataPayload, SoundSliderGameDataPayload>();
            container.Bind<ISoundSliderAudioManager>().To<SoundSliderAudioManager>().AsSingleton();
            container.Bind<ISoundSliderBlackFade>().To<SoundSliderBlackFade>().AsSingleton();
            container.Bind<ISoundSliderGameDataService>().To<SoundSliderGameDataService>().AsSingleton();
            // The shared inactivity service and the game's own inactivity service are bound as two
            // separate singletons.
            container.Bind<IInactivityService>().To<InactivityService>().AsSingleton();
            container.Bind<ISoundSliderInactivityService>().To<SoundSliderInactivityService>().AsSingleton();
            container.Bind<ISoundSliderLearningAnalyticsReporter>().To<SoundSliderLearningAnalyticsReporter>().AsSingleton();
            container.Bind<IBlurtFactory>().To<BlurtFactory>().AsSingleton();
            container.Bind<ITileFactory>().To<TileFactory>().AsSingleton();
            container.Bind<IInjector>().To<Injector>().AsSingleton();
            container.Bind<IShadowFactory>().To<ShadowFactory>().AsSingleton();
            // Controllers and views for shadows, animated textures and walkers are bound without
            // AsSingleton, while their factories and update services are singletons.
            container.Bind<IShadowController>().To<ShadowController>();
            container.Bind<IShadowView>().To<ShadowView>();
            container.Bind<IAnimatedTextureFactory>().To<AnimatedTextureFactory>().AsSingleton();
            container.Bind<IAnimatedTextureController>().To<AnimatedTextureController>();
            container.Bind<IAnimatedTextureView>().To<AnimatedTextureView>();
            container.Bind<IWalkerController>().To<WalkerController>();
            container.Bind<IWalkerView>().To<WalkerView>();
            container.Bind<IWalkerUpdateService>().To<WalkerUpdateService>().AsSingleton();
            container.Bind<IWalkerFactory>().To<WalkerFactory>().AsSingleton();
            container.Bind<IDiscoLightUpdateService>().To<DiscoLightUpdateService>().AsSingleton();
        }
    }
}
