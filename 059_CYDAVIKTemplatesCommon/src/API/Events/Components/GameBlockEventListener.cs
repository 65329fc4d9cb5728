/*
 * Specialises the generic value listener component for GameBlockEvent and its boolean value.
 */
using CYDAVIK.EventsFramework;

namespace CYDAVIK.TemplatesCommon.API.Events.Components
{
    public class GameBlockEventListener : ValueEventListenerComponent<GameBlockEvent, bool>
    {
    }
}
