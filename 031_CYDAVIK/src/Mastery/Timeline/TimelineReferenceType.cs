/*
 * Four Unity object kinds, valued 0 to 3 in declared order.
 */
namespace CYDAVIK.Mastery.Timeline
{
    public enum TimelineReferenceType
    {
        Animator,
        AudioSource,
        GameObject,
        Transform
    }
}
