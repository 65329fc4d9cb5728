/*
 * Lists eight sound-round trigger values, from the card-on trigger through idle, jump and dance
 * cues.
 */
namespace CYDAVIK.Mastery.Reading.SoundBlaster.Blurts
{
    public enum SoundRoundTriggers
    {
        SoundRoundCardOnTrigger,
        SoundRoundLeanBackTrigger,
        SoundRoundIdleTrigger,
        SoundRoundHappyJumpTrigger,
        SoundRoundSmileTrigger,
        SoundRoundLittleDanceTrigger,
        SoundRoundJumpLeftTrigger,
        SoundRoundJumpForwardTrigger
    }
}
