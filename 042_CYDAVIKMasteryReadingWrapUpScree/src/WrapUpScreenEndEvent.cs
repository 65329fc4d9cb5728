/*
 * Declares an event type with no members, raised to signal that the wrap-up screen is ending.
 */
using CYDAVIK.EventsFramework;

namespace CYDAVIK.MasteryReadingWrapUpScreen
{
    public sealed class WrapUpScreenEndEvent : EventBase
    {
    }
}
