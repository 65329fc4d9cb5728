/*
 * Payload-free event type derived from EventBase, bound as a shared, eagerly created instance by
 * ApplicationEventsInstaller.
 */
using CYDAVIK.EventsFramework;

namespace CYDAVIK.ApplicationEvents
{
    public class ActivityEndEvent : EventBase
    {
    }
}
