/*
 * Scene component that listens for FocusEvent and its bool value through
 * ValueEventListenerComponent, adding no members.
 */
using CYDAVIK.EventsFramework;

namespace CYDAVIK.ApplicationEvents.Components
{
    public class FocusEventListener : ValueEventListenerComponent<FocusEvent, bool>
    {
    }
}
