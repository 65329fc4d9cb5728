/*
 * Binds one shared NodeAssetService in Zenject, created eagerly when the container resolves
 * instead of on first injection.
 */
using Zenject;

namespace CYDAVIK.NodeAssetService.Installers
{
    public class NodeAssetServiceInstaller : Zenject.Installer<NodeAssetServiceInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<NodeAssetService>()
                .AsSingle()
                .NonLazy();
        }
    }
}
