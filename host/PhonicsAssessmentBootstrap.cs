// The calling game's bindings, as a GameSdk game's bootstrap makes them: the shared reading-game services, the tiles the
// tool builds (with their shadows, animated textures and walkers) and the tool's factory with its Elkonin box.
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.PhonicsAssessmentTool;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Bootstraps;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;

namespace Host
{
    /// <summary>
    /// Adds the phonics tool and its tile types to the shared reading-game bindings, and
    /// PhonicsAssessmentStart bootstraps its container with this.
    /// </summary>
    internal class PhonicsAssessmentBootstrap : ReadingGameBootstrap
    {
        public override void SetupBindings(IContainer container)
        {
            base.SetupBindings(container);

            // The tool factory is a singleton, so every resolve in this container gets the
            // instance PhonicsAssessmentStart uses to create the tool.
            container.Bind<IPhonicAssessmentToolFactory>().To<PhonicAssessmentToolFactory>().AsSingleton();
            container.Bind<IElkoninBoxController>().To<ElkoninBoxController>();
            container.Bind<IElkoninBoxView>().To<ElkoninBoxView>();

            // Each factory here is a singleton, so the Setup that PhonicsAssessmentStart calls on
            // ITileFactory reaches every later resolve.
            container.Bind<ITileFactory>().To<TileFactory>().AsSingleton();
            container.Bind<ITileController>().To<TileController>();
            container.Bind<ITileView>().To<TileView>();
            // Shadows, animated textures and walkers follow the tile pattern: a singleton factory
            // with controller and view bindings.
            container.Bind<IShadowFactory>().To<ShadowFactory>().AsSingleton();
            container.Bind<IShadowController>().To<ShadowController>();
            container.Bind<IShadowView>().To<ShadowView>();
            container.Bind<IAnimatedTextureFactory>().To<AnimatedTextureFactory>().AsSingleton();
            container.Bind<IAnimatedTextureController>().To<AnimatedTextureController>();
            container.Bind<IAnimatedTextureView>().To<AnimatedTextureView>();
            container.Bind<IWalkerFactory>().To<WalkerFactory>().AsSingleton();
            container.Bind<IWalkerController>().To<WalkerController>();
            container.Bind<IWalkerView>().To<WalkerView>();
            // The walker update service is a singleton too, with one shared instance for the
            // container.
            container.Bind<IWalkerUpdateService>().To<WalkerUpdateService>().AsSingleton();
        }
    }
}
