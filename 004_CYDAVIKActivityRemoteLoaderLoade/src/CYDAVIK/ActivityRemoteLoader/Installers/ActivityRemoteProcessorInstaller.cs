/*
 * Registers the remote loader service and the API processor with Zenject, one shared instance
 * each.
 */
using CYDAVIK.ActivityRemoteLoader.Loader;
using CYDAVIK.ActivityRemoteLoader.Loader.Processors;
using Zenject;

namespace CYDAVIK.ActivityRemoteLoader.Installers
{
    public class ActivityRemoteProcessorInstaller : Installer<ActivityRemoteProcessorInstaller>
    {
        public override void InstallBindings()
        {
            // NonLazy builds the instance when the container starts, not on first resolve.
            Container.Bind<IActivityRemoteLoaderService>().To<ActivityRemoteLoaderService>().AsSingle().NonLazy();
            Container.Bind<APIProcessor>().AsSingle().NonLazy();
        }
    }
}
