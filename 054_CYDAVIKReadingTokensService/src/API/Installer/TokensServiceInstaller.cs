using CYDAVIK.Reading.TokensService.Services;
using Zenject;

namespace CYDAVIK.Reading.TokensService.API.Installer
{
    /// <summary>
    /// Any areas of setup that are required for this system to function will be able to be resolved using the installer
    /// </summary>
    public class TokensServiceInstaller : Zenject.Installer<TokensServiceInstaller>
    {
        #region Public Methods

        /// <summary>
        /// Binds the factory as a single shared instance. NonLazy builds it when the container is
        /// set up, so the colour picker's state lasts for the whole container.
        /// </summary>
        public override void InstallBindings()
        {
            // Callers ask for the interface only, so the concrete factory can be swapped here
            // without touching any call sites.
            Container.Bind<ITokensFactory>()
                .To<TokensFactory>()
                .AsSingle()
                .NonLazy();
        }

        #endregion
    }
}
