/*
 * A sealed boolean event type whose own class lets the container bind it apart from UIBlockEvent.
 */
using CYDAVIK.EventsFramework;

namespace CYDAVIK.TemplatesCommon.API.Events
{
    public sealed class GameBlockEvent : EventBase<bool>
    {
    }
}
