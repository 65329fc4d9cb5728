/*
 * Registers every application event and the ApplicationEvents aggregate in the Zenject container.
 * Each is bound as one shared instance and created eagerly. Eager creation matters for FocusEvent
 * and ShutdownEvent because their constructors subscribe to Unity callbacks. If they were created
 * lazily, focus changes or quitting would go unseen until something first requested them.
 */
using Zenject;

namespace CYDAVIK.ApplicationEvents.Installers
{
    public class ApplicationEventsInstaller : Installer<ApplicationEventsInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<PauseEvent>()
                     .AsSingle()
                     .NonLazy();
            
            Container.BindInterfacesAndSelfTo<FocusEvent>()
                     .AsSingle()
                     .NonLazy();

            Container.BindInterfacesAndSelfTo<ShutdownEvent>()
                     .AsSingle()
                     .NonLazy();

            Container.BindInterfacesAndSelfTo<LowMemoryWarningEvent>()
                     .AsSingle()
                     .NonLazy();
            
            Container.BindInterfacesAndSelfTo<ActivityStartEvent>()
                     .AsSingle()
                     .NonLazy();

            Container.BindInterfacesAndSelfTo<ActivityCancelEvent>()
                     .AsSingle()
                     .NonLazy();

            Container.BindInterfacesAndSelfTo<ActivityEndEvent>()
                     .AsSingle()
                     .NonLazy();

            // Its constructor's four event parameters are filled from the singletons above. It is
            // bound to its own type only, unlike the events.
            Container.Bind<ApplicationEvents>()
                     .AsSingle()
                     .NonLazy();
        }
    }
}
