/*
 * Marker event with no members of its own; its behaviour comes from EventBase.
 */
using CYDAVIK.EventsFramework;

namespace CYDAVIK.TemplatesGameLogic.Internal.Events
{
    internal class BeginTransitionOutEvent : EventBase
    {
    }
}
