/*
 * Registers one shared CatalogLoader with Zenject under its own type and its interfaces, built
 * eagerly. The IDisposable binding lets the container call Dispose on teardown.
 */
using Zenject;

namespace CYDAVIK.ApplicationContentLoading.Installers
{
    public class ApplicationContentLoadingInstaller : Installer<ApplicationContentLoadingInstaller>
    {
        // ================================================================ //
        #region <<---- INSTALLER IMPL ---->>

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<CatalogLoader>().AsSingle().NonLazy();
        }


        #endregion
        // ================================================================ //
    }

}
