/*
 * Sets up the dependency container for the results scene. It first inherits the reading app's
 * container, then binds each interface the results code asks for to its implementation. Services
 * and factories are bound as singletons, while controllers and views don't ask for one. The
 * look-at target factory and the randomized animation factory are each bound twice, once under the
 * Blurt category and once under Tile, so each category gets its own factory instance.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.App;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Results
{
    public class ResultsContext : Context
    {
        protected override void OnSetupBindings()
        {
            // Runs the base bindings before the scene's own are added.
            base.OnSetupBindings();

            // Inheriting first gives the results types access to bindings registered in the
            // reading app context as well as the ones below.
            Container.Inherit(GetContext<ReadingAppContext>().Container);
            
            // ResultsSceneService has no members, so this binding only makes the interface
            // injectable.
            Container.Bind<IResultsSceneService>().To<ResultsSceneService>().AsSingleton();
            Container.Bind<IResultsSceneController>().To<ResultsSceneController>();
            Container.Bind<IResultsSceneView>().To<ResultsSceneView>();
            Container.Bind<IShadowFactory>().To<ShadowFactory>().AsSingleton();
            Container.Bind<IShadowController>().To<ShadowController>();
            Container.Bind<IShadowView>().To<ShadowView>();
            Container.Bind<IAnimatedTextureFactory>().To<AnimatedTextureFactory>().AsSingleton();
            Container.Bind<IAnimatedTextureController>().To<AnimatedTextureController>();
            Container.Bind<IAnimatedTextureView>().To<AnimatedTextureView>();
            Container.Bind<IWalkerController>().To<WalkerController>();
            Container.Bind<IWalkerView>().To<WalkerView>();
            Container.Bind<IWalkerUpdateService>().To<WalkerUpdateService>().AsSingleton();
            Container.Bind<IWalkerFactory>().To<WalkerFactory>().AsSingleton();
            Container.Bind<ILookAtTargetController>().To<LookAtTargetController>();
            Container.Bind<ILookAtTargetView>().To<LookAtTargetView>();
            Container.Bind<ILookAtService>().To<LookAtService>().AsSingleton();
            Container.Bind<ILookAtTargetFactory>().To<LookAtTargetFactory>().WithCategory("Blurt").AsSingleton();
            Container.Bind<ILookAtTargetFactory>().To<LookAtTargetFactory>().WithCategory("Tile").AsSingleton();
            Container.Bind<IRandomizedAnimationFactory>().To<RandomizedAnimationFactory>().WithCategory("Blurt").AsSingleton();
            Container.Bind<IRandomizedAnimationFactory>().To<RandomizedAnimationFactory>().WithCategory("Tile").AsSingleton();
            Container.Bind<IRandomAnimationController>().To<RandomAnimationController>();
            Container.Bind<IRandomAnimationView>().To<RandomAnimationView>();
        }
    }
}
