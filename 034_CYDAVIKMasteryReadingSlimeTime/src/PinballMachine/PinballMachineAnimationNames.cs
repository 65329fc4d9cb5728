/*
 * Names the pinball machine's animator triggers, tags and layer names in one enum. The
 * controller's SetTrigger, SetBool, SetFloat and SetInt take one of these values, IsCurrentTag
 * pairs one with a layerName string, and GetPinballMachineAnimString turns any value into the
 * string the animator is looked up by.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine
{
    public enum PinballMachineAnimationNames
    {
        DoneButton_Push,
        Door_FullOpen,
        Door_HalfOpen,
        Door_Close,
        DunkShelf_Up,
        DunkShelf_Down,
        LeftLever_Flip,
        Pool_Shake,
        Shelf_In,
        Shelf_Out,
        Spring_Pull,
        Spring_Release,
        Sun_Hit,
        Sun_Out_Flag,
        Target_Hit,
        ReleaseTag,
        SpringLayerName,
        DoorFullOpenTag,
        DoorLayerName,
        SunHit4blurtsTrigger,
        PoolShakeTrigger,
        PoolSplashTrigger,
        PoolWavesTrigger,
        PoolFillTrigger,
        RightLeverFlipTrigger,
        LeftLeverResetTrigger,
        RightLeverResetTrigger,
        LeftLever2ResetTrigger,
        RightLever2ResetTrigger,
        LeftLever2Flip,
        RightLever2Flip,
        Dunk_Flip_Up,
        SunIntroHitTrigger,
        PoolSmallSplash,
        TubeLightsOffTrigger,
        TubeLightsPlayTrigger,
        ShadowOutTrigger,
        ShadowInTrigger
    }
}
