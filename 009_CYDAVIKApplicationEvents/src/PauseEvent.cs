/*
 * Bool-carrying event type, bound as a shared, eagerly created instance by
 * ApplicationEventsInstaller.
 */
using CYDAVIK.EventsFramework;

namespace CYDAVIK.ApplicationEvents
{
    public sealed class PauseEvent : EventBase<bool>
    {
    }
}
