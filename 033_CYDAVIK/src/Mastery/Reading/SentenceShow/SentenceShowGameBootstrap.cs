/*
 * Registers the SentenceShow game's interface-to-class mappings in the IoC container, on top of
 * whatever the base reading bootstrap registers. Factories and services are marked AsSingleton, so
 * one instance is shared across resolves. Controllers, models and views are bound without
 * AsSingleton. The global::-qualified bindings name their Core and Shared types by full namespace.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.SentenceShow.GameData;
using CYDAVIK.Mastery.Reading.SentenceShow.GameWorld;
using CYDAVIK.Mastery.Reading.SentenceShow.HelpingHand;
using CYDAVIK.Mastery.Reading.SentenceShow.PlayerData;
using CYDAVIK.Mastery.Reading.Shared.V1.Bootstraps;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.SentenceShow.Touches;
using CYDAVIK.Mastery.Reading.SentenceShow.WordTile;

namespace CYDAVIK.Mastery.Reading.SentenceShow
{
	internal class SentenceShowGameBootstrap : ReadingGameBootstrap
	{
		public override void SetupBindings(IContainer container)
		{
			// The base registrations run first, so the shared reading bindings are in place before
			// any game-specific binding is added.
			base.SetupBindings(container);
			
			container.Bind<IGameDataService>().To<GameDataService>().AsSingleton();
			
			// Shadow
			container.Bind<IShadowFactory>().To<ShadowFactory>().AsSingleton();
			
			// Unlike the factories and services, this binding has no AsSingleton, so it does not
			// pin one shared controller instance.
			container.Bind<IGameWorldController>().To<GameWorldController>();

			// The helping hand's controller, model and view are registered together, each without
			// AsSingleton.
			container.Bind<IHelpingHandController>().To<HelpingHandController>();
			container.Bind<IHelpingHandModel>().To<HelpingHandModel>();
			container.Bind<IHelpingHandView>().To<HelpingHandView>();

			container.Bind<IShadowController>().To<ShadowController>();
			container.Bind<IShadowView>().To<ShadowView>();

			container.Bind<IAnimatedTextureFactory>().To<AnimatedTextureFactory>().AsSingleton();
			
			container.Bind<IAnimatedTextureController>().To<AnimatedTextureController>();

			container.Bind<IAnimatedTextureView>().To<AnimatedTextureView>();

			container.Bind<IRandomizedAnimationFactory>().To<RandomizedAnimationFactory>().AsSingleton();

			container.Bind<IRandomAnimationController>().To<RandomAnimationController>();
			container.Bind<IRandomAnimationView>().To<RandomAnimationView>();

			container.Bind<ICameraVectorResolver>()
				.To<CameraVectorResolver>()
				.AsSingleton();

			container.Bind<IWalkerController>().To<WalkerController>();

			container.Bind<IWalkerView>().To<WalkerView>();

			container.Bind<IWalkerUpdateService>().To<WalkerUpdateService>().AsSingleton();

			container.Bind<IWalkerFactory>().To<WalkerFactory>().AsSingleton();

			// The global:: prefix names the factory in Core.Animation.Behaviour.V1 directly, bound
			// as a singleton like the other factories.
			container.Bind<global::CYDAVIK.Mastery.Core.Animation.Behaviour.V1.IRandomizedAnimationFactory>()
				.To<global::CYDAVIK.Mastery.Core.Animation.Behaviour.V1.RandomizedAnimationFactory>()
				.AsSingleton();

			// The global:: prefix pins this controller, and the view below, to the
			// Shared.V1.Utilities types.
			container.Bind<global::CYDAVIK.Mastery.Reading.Shared.V1.Utilities.IRandomAnimationController>()
				.To<global::CYDAVIK.Mastery.Reading.Shared.V1.Utilities.RandomAnimationController>();

			container.Bind<global::CYDAVIK.Mastery.Reading.Shared.V1.Utilities.IRandomAnimationView>()
				.To<global::CYDAVIK.Mastery.Reading.Shared.V1.Utilities.RandomAnimationView>();

			container.Bind<ILookAtTargetController>()
				.To<LookAtTargetController>();

			container.Bind<ILookAtTargetView>()
				.To<LookAtTargetView>();

			container.Bind<ILookAtService>()
				.To<LookAtService>()
				.AsSingleton();

			container.Bind<ILookAtTargetFactory>()
				.To<LookAtTargetFactory>()
				.AsSingleton();

			container.Bind<IPlayerDataService>().To<PlayerDataService>().AsSingleton();

			// One shared tile factory; the word tile controller, model and view below are each
			// bound without AsSingleton.
			container.Bind<ISentenceShowTileFactory>().To<SentenceShowTileFactory>().AsSingleton();

			container.Bind<IWordTileController>().To<WordTileController>();
			container.Bind<IWordTileModel>().To<WordTileModel>();
			container.Bind<IWordTileView>().To<WordTileView>();
		}
	}
}
