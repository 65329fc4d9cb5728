/*
 * Animator parameter and state-tag names for blurts. They are passed as values to the SetTrigger,
 * SetFloat, SetInt, SetBool and IsCurrentTag members of IBlurtController and IBlurtView, and
 * GetBlurtAnimString turns one into a string. Member order fixes the integer values, so inserting
 * a name mid-list renumbers every later one.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    public enum BlurtAnimationNames
    {
        DunkTrigger,
        ExitPoolTrigger,
        VersionFloat,
        BlurtPositionInt,
        BlurtCountInt,
        LaunchTrigger,
        ChimeLaunchTrigger,
        ResetToEmptyTrigger,
        ResetToIdleTrigger,
        ToLaunchTubeTrigger,
        WordsTrigger,
        DropRollTrigger,
        DropReactTrigger,
        IdleTag,
        TargetHitTag,
        ChimeTag,
        ReadyToLaunchTag,
        SlimeFinishedTag,
        EndEntranceTag,
        EndChimeTag,
        StartFallingTag,
        HitPoolTag,
        TapTrigger,
        ExitTrigger,
        ExitToFloorTrigger,
        ExitFromFloorTrigger,
        SlimeExitingTag,
        WA_Exit_Trigger,
        BothArmsFlag,
        FlipperInt,
        ChimeLaunchInt,
        WATrigger,
        OutroTrigger,
        CATrigger,
        SlimePuddle1Tag,
        SlimePuddle2Tag,
        SlimePuddle3Tag,
        SlimeParticlesTag,
        IdleBreakTag,
        PuddlePlayTag
    }
}
