/*
 * Specialises the generic value listener component for UIBlockEvent and its boolean value.
 */
using CYDAVIK.EventsFramework;

namespace CYDAVIK.TemplatesCommon.API.Events.Components
{
    public class UIBlockEventListener : ValueEventListenerComponent<UIBlockEvent, bool>
    {
    }
}
