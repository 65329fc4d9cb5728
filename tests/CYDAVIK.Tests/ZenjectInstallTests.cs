using CYDAVIK.ApplicationEvents;
using CYDAVIK.ApplicationEvents.Installers;
using Xunit;
using Zenject;
using AppEvents = CYDAVIK.ApplicationEvents.ApplicationEvents;

namespace CYDAVIK.Tests
{
    public class ZenjectInstallTests
    {
        [Fact]
        public void ApplicationEventsInstallerSharesItsEventSingletons()
        {
            var container = new DiContainer();
            ApplicationEventsInstaller.Install(container);
            container.ResolveRoots();

            AppEvents events = container.Resolve<AppEvents>();

            Assert.Same(events, container.Resolve<AppEvents>());
            Assert.Same(container.Resolve<ShutdownEvent>(), events.ShutdownEvent);
            Assert.Same(container.Resolve<FocusEvent>(), events.FocusEvent);
            Assert.Same(container.Resolve<LowMemoryWarningEvent>(), events.LowMemoryWarningEvent);
            Assert.Same(container.Resolve<PauseEvent>(), events.PauseEvent);
        }
    }
}
