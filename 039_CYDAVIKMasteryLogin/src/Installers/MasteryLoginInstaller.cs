/*
 * Registers the login services with the Zenject container as single instances, created eagerly
 * when the container is built: a deep-link receiver, the API processor, the ILoginService
 * implementation and an SSO login service.
 */
using CYDAVIK.MasteryLogin.LoginAPI;
using CYDAVIK.MasteryLogin.Service;
using Zenject;

namespace CYDAVIK.MasteryLogin.Installers
{
    public class MasteryLoginInstaller : Installer<MasteryLoginInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<DeepLinkReceiver>().AsSingle().NonLazy();
            Container.Bind<LoginAPIProcessor>().AsSingle().NonLazy();
            Container.Bind<ILoginService>().To<LoginService>().AsSingle()
                .NonLazy();
            Container.Bind<SsoLoginService>().AsSingle().NonLazy();
        }
    }
}
