/*
 * A sealed boolean event type whose own class lets the container bind it apart from
 * GameBlockEvent.
 */
using CYDAVIK.EventsFramework;

namespace CYDAVIK.TemplatesCommon.API.Events
{
    public sealed class UIBlockEvent : EventBase<bool>
    {
    }
}
