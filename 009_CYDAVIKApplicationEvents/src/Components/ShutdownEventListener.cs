/*
 * Scene component that listens for the payload-free ShutdownEvent through EventListenerComponent,
 * adding no members.
 */
using CYDAVIK.EventsFramework;

namespace CYDAVIK.ApplicationEvents.Components
{
    public sealed class ShutdownEventListener : EventListenerComponent<ShutdownEvent>
    {
    }
}
