/*
 * Registers the mastery analytics services in a Zenject container. It builds one analytics client
 * around a dispatcher set up with the event log path and the default profile. It then binds that
 * client, the instance id generator and the application, activity and video services as non-lazy
 * singletons. All of them therefore share one client and one set of instance ids, and they are
 * created when the container initializes.
 */
using CYDAVIK.Core.Analytics.Client;
using CYDAVIK.Core.Analytics.Client.Dispatcher;
using CYDAVIK.Core.ServiceClient;
using CYDAVIK.MasteryAnalyticsService.Activity;
using CYDAVIK.MasteryAnalyticsService.Application;
using CYDAVIK.MasteryAnalyticsService.Video;
using Zenject;
using AnalyticsClient=CYDAVIK.Core.Analytics.Client.AnalyticsClient;

namespace CYDAVIK.MasteryAnalyticsService.Installers
{
    public class MasteryAnalyticsServiceInstaller : Installer<MasteryAnalyticsServiceInstaller>
    {
        private const string Profile = "default";
        private const string RequestUri = "/Event/Log/";
        
        public override void InstallBindings()
        {
            CreateAndBindAnalyticsClient();
            
            Container.Bind<InstanceIdGenerator>().AsSingle().NonLazy();
            Container.Bind<IMasteryApplicationAnalyticsService>().To<MasteryApplicationAnalyticsService>().AsSingle().NonLazy();
            Container.Bind<IMasteryActivityAnalyticsService>().To<MasteryActivityAnalyticsService>().AsSingle().NonLazy();
            Container.Bind<IVideoAnalyticsService>().To<VideoAnalyticsService>().AsSingle().NonLazy();
        }

        private void CreateAndBindAnalyticsClient()
        {
            // Resolving ServiceClient here requires it to be bound in this container or a parent
            // before these bindings are installed.
            IEventDispatcher eventDispatcher = new DefaultEventDispatcher(Container.Resolve<ServiceClient>(), RequestUri, Profile);
            AnalyticsClient analyticsClient = new AnalyticsClient(eventDispatcher);
            Container.Bind<AnalyticsClient>().FromInstance(analyticsClient).AsSingle().NonLazy();
        }
    }
}
