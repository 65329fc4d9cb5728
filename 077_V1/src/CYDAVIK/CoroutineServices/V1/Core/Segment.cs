/*
 * Names the four update phases in which a coroutine can be scheduled.
 */
namespace CYDAVIK.CoroutineServices.V1.Core
{
    public enum Segment
    {
        Update,
        FixedUpdate,
        LateUpdate,
        SlowUpdate
    }
}
