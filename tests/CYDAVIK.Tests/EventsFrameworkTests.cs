/*
 * Checks the event objects' listener rules. Registering the same delegate twice still gives one
 * call per raise, and DeRegister stops later calls. Dispose drops every listener, so a raise after
 * it calls nothing.
 */
using CYDAVIK.ApplicationEvents;
using Xunit;

namespace CYDAVIK.Tests
{
    public class EventsFrameworkTests
    {
        [Fact]
        public void ListenerIsCalledOncePerRaiseUntilRemoved()
        {
            var pause = new PauseEvent();
            var calls = 0;
            System.Action<bool> listener = value => calls++;

            pause.Register(listener);
            // This second registration of the same delegate is not counted again: one raise gives
            // exactly one call.
            pause.Register(listener);
            pause.RaiseEvent(true);
            Assert.Equal(1, calls);

            pause.DeRegister(listener);
            pause.RaiseEvent(false);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void DisposedEventDropsItsListeners()
        {
            var activityStart = new ActivityStartEvent();
            var calls = 0;
            activityStart.Register(() => calls++);

            activityStart.Dispose();
            activityStart.RaiseEvent();

            Assert.Equal(0, calls);
        }
    }
}
