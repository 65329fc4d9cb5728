// Stand-in for UnityEngine.Event (a UI input event); the code only declares fields of this type.
namespace UnityEngine
{
    public sealed class Event
    {
    }
}
