/*
 * Registers game services in an IoC container. The GameSdkBootstrap bindings are applied first,
 * then six game SDK interfaces are bound to this program's own implementations, each as a
 * singleton.
 */
namespace CYDAVIK.Mastery.Reading.Games
{
    using CYDAVIK.GameSdk.V1.Bootstrap;
    using CYDAVIK.GameSdk.V1.Core;
    using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
    using Sounds;

    /// <summary>
    /// Binds all bootstrapped services to an IContainer
    /// </summary>
    public class GameServicesBootstrap : IBootstrap
    {
        /// <summary>
        /// AsSingleton makes each interface resolve to one shared instance from the given
        /// container.
        /// </summary>
        public void SetupBindings(IContainer container)
        {
            // Runs before the Bind calls below, so the SDK's own bindings are applied first.
            container.Bootstrap<GameSdkBootstrap>();

            container.Bind<CYDAVIK.GameSdk.V1.Interfaces.IPersistentPlayerPropertyService>()
                .To<PersistentPlayerPropertyService>()
                .AsSingleton();

            container.Bind<CYDAVIK.GameSdk.V1.Interfaces.ILevelService>()
                .To<GameLevelService>()
                .AsSingleton();

            container.Bind<CYDAVIK.GameSdk.V1.Interfaces.IGameVersionService>()
                .To<GameVersionService>()
                .AsSingleton();

            container.Bind<CYDAVIK.GameSdk.V1.Interfaces.IGameAssetService>()
                .To<GameAssetService>()
                .AsSingleton();
            
            container.Bind<CYDAVIK.GameSdk.V1.Interfaces.IGameSoundBankResolver>()
                .To<GameSoundBankResolver>()
                .AsSingleton();
            
            // The audio output interface is bound to GameVolumeOutputService.
            container.Bind<CYDAVIK.GameSdk.V1.Interfaces.IGameAudioOutputService>()
                .To<GameVolumeOutputService>()
                .AsSingleton();
        }
    }
}
