/*
 * Zenject installer that registers the hub's events and API processor as single shared instances.
 */
using CYDAVIK.EventsFramework;
using CYDAVIK.MasteryHub.API;
using CYDAVIK.MasteryHub.Data;
using CYDAVIK.MasteryHub.Events;
using Zenject;

namespace CYDAVIK.MasteryHub.Installers
{
    public class MasteryHubInstaller : Installer<MasteryHubInstaller>
    {
        public override void InstallBindings()
        {
            // NonLazy creates each instance when the container starts rather than on first
            // request; BindInterfacesAndSelfTo also exposes every interface the event type
            // implements.
            Container.BindInterfacesAndSelfTo<HubEnterEvent>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<HubExitEvent>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<HubBoxTappedEvent>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<HubActivityRecommendedEvent>().AsSingle().NonLazy();
            Container.Bind<HubEvents>().AsSingle().NonLazy();
            
            Container.Bind<IHubAPIProcessor>().To<HubAPIProcessor>().AsSingle().NonLazy();
        }
    }
}
