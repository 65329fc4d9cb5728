/*
 * Puddle animator triggers; SetPuddleTrigger pairs one with a puddle number, defaulting to 1.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine
{
    public enum PuddleAnimationNames
    {
        PlayTrigger,
        ResetTrigger,
        OnTrigger
    }
}
