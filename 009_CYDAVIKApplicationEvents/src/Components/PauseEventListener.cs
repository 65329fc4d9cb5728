/*
 * Scene component that listens for PauseEvent and its bool value through
 * ValueEventListenerComponent, adding no members.
 */
using CYDAVIK.EventsFramework;

namespace CYDAVIK.ApplicationEvents.Components
{
    public sealed class PauseEventListener : ValueEventListenerComponent<PauseEvent, bool>
    {
    }
}
