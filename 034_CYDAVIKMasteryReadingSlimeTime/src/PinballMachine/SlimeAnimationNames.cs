/*
 * Slime animator triggers, tags and layer name, used by SetSlimeTrigger and IsCurrentTag, and
 * turned into strings by GetSlimeAnimString.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine
{
    public enum SlimeAnimationNames
    {
        SlimeIdleTrigger,
        SlimeScrollTrigger,
        SlimeDrainTrigger,
        StartTag,
        SplashTag,
        DetachTag,
        SlimeLayerName,
        TargetHitTrigger
    }
}
