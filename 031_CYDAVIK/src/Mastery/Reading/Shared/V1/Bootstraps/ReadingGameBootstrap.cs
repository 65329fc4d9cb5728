/*
 * Registers the reading game's shared services with the IoC container so other classes can receive
 * them through injection. Most services are bound as singletons, so every consumer shares one
 * instance. The random-animation and look-at factories are each bound twice under the categories
 * "Blurt" and "Tile", which lets each category get its own singleton factory. Their controllers
 * and views are bound without AsSingleton. The container's own injector is also bound so that
 * resolved classes can inject objects themselves.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Bootstraps
{
    public class ReadingGameBootstrap : IBootstrap
    {
        /// <summary>
        /// Virtual so a game-specific bootstrap can override it, call the base method and then add
        /// or replace bindings.
        /// </summary>
        public virtual void SetupBindings(IContainer container)
        {
            container.Bind<IContentLoadingService>().To<ContentLoadingService>().AsSingleton();
            container.Bind<IGameCoroutineService>().To<GameCoroutineService>().AsSingleton();
            container.Bind<IGameSoundBankLocator>().To<GameSoundBankLocator>().AsSingleton();
            container.Bind<IGameAudioService>().To<GameAudioService>().AsSingleton();
            container.Bind<IWaitPromiseService>().To<WaitPromiseService>().AsSingleton();
            container.Bind<ILearningAnalyticsService>().To<LearningAnalyticsService>().AsSingleton();
            container.Bind<IGameActivityService>().To<GameActivityService>().AsSingleton();
            container.Bind<IInactivityService>().To<InactivityService>().AsSingleton();
            container.Bind<IPreRenderer>().To<PreRenderer>().AsSingleton();
            container.Bind<IGameSessionService>().To<GameSessionService>().AsSingleton();
            // The same interface and implementation are bound twice, and the category string is
            // what tells the two apart: code asking for "Blurt" and code asking for "Tile" each
            // get their own singleton.
            container.Bind<Mastery.Core.Animation.Behaviour.V1.IRandomizedAnimationFactory>().To<Mastery.Core.Animation.Behaviour.V1.RandomizedAnimationFactory>().WithCategory("Blurt").AsSingleton();
            container.Bind<Mastery.Core.Animation.Behaviour.V1.IRandomizedAnimationFactory>().To<Mastery.Core.Animation.Behaviour.V1.RandomizedAnimationFactory>().WithCategory("Tile").AsSingleton();
            // No AsSingleton here, unlike the services above, so these bindings take the
            // container's default lifetime.
            container.Bind<IRandomAnimationController>().To<RandomAnimationController>();
            container.Bind<IRandomAnimationView>().To<RandomAnimationView>();
            container.Bind<ILookAtTargetFactory>().To<LookAtTargetFactory>().WithCategory("Blurt").AsSingleton();
            container.Bind<ILookAtTargetFactory>().To<LookAtTargetFactory>().WithCategory("Tile").AsSingleton();
            container.Bind<ILookAtTargetController>().To<LookAtTargetController>();
            container.Bind<ILookAtTargetView>().To<LookAtTargetView>();
            container.Bind<ILookAtService>().To<LookAtService>().AsSingleton();
            // Binds an existing instance rather than a type, so anything injecting IInjector
            // receives the injector that belongs to this same container.
            container.Bind<IInjector>(container.Injector);
        }
    }
}
