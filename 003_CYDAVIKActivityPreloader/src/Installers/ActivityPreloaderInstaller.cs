/*
 * Registers the activity preloader with the Zenject container as one shared instance, created
 * eagerly rather than on first request.
 */
using Zenject;

namespace CYDAVIK.ActivityPreloader.Installers
{
    public class ActivityPreloaderInstaller : Installer<ActivityPreloaderInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<Runtime.IActivityPreloaderService>()
                .To<Runtime.ActivityPreloaderService>()
                .AsSingle()
                .NonLazy();
        }
    }
}
