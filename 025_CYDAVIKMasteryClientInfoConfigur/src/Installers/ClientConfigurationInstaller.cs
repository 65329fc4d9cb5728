/*
 * Registers one shared, eagerly created ClientConfigurationService under every interface it
 * implements, so consumers resolve it as IClientConfigurationService.
 */
using CYDAVIK.MasteryClientInfoConfiguration.ClientConfiguration.Runtime;
using Zenject;

namespace CYDAVIK.MasteryClientInfoConfiguration.ClientConfiguration.Installers
{
    public class ClientConfigurationInstaller : Installer<ClientConfigurationInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<ClientConfigurationService>().AsSingle().NonLazy();
        }
    }
}
