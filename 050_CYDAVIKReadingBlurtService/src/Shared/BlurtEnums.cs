namespace CYDAVIK.Reading.BlurtService.Shared
{
    /// <summary>
    /// Animations a blurt plays; each name is also the Animator trigger that starts it.
    /// </summary>
    public enum BlurtAction
    {
        LinkUp,
        Unlink,
        SayWordLinkedUnison,
        SayWordLinkedSequential,
        Tap,
        Wiggle,
        Celebration,
        Frustration,
    }

    /// <summary>
    /// Lasting moods of a blurt that the animations play in.
    /// </summary>
    public enum BlurtState
    {
        Idle,
        Triumph,
    }

    /// <summary>
    /// Random is the placeholder that stands for no colour chosen.
    /// </summary>
    public enum BlurtColor
    {
        Random = 0,
    }
}
