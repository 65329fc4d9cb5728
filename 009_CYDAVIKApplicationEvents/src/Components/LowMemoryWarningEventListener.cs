/*
 * Scene component that listens for the payload-free LowMemoryWarningEvent through
 * EventListenerComponent, adding no members.
 */
using CYDAVIK.EventsFramework;

namespace CYDAVIK.ApplicationEvents.Components
{
    public sealed class LowMemoryWarningEventListener : EventListenerComponent<LowMemoryWarningEvent>
    {
    }
}
