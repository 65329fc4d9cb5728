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
        Boing,
        Bounce,
        Correct,
        Denied,
        Disappointed,
        DragWhileIdle,
        Drop,
        FeedbackGroup,
        FromIdleOneToReadyAction,
        FromReadyToCorrectFeedback,
        FromReadyToIdle,
        FromReadyToIdleWrongFeedback,
        Happy,
        Hover,
        HoverDrag,
        HoverIdle,
        IdleOne,
        PickupAndDrag,
        SIRead,
        Shake,
        Wrong,
    }

    /// <summary>
    /// Lasting moods of a blurt that the animations play in.
    /// </summary>
    public enum BlurtState
    {
        Idle,
        Triumph,
        Default,
        Normal,
        StoppingToIdle,
        WrongFeedbackCorrect,
        WrongFeedbackPossibleSubstitutionCorrect,
    }

    /// <summary>
    /// Random is the placeholder that stands for no colour chosen.
    /// </summary>
    public enum BlurtColor
    {
        Random = 0,
    }
}
