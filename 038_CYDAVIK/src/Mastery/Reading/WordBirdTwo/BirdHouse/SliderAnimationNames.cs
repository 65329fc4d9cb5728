/*
 * Lists the slider's animation names, fixing each to an explicit integer from 0 to 4.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
    public enum SliderAnimationNames
    {
        PositionDefaultTrigger = 0,
        PositionAttractTrigger = 1,
        LightOnTrigger = 2,
        LightOffTrigger = 3,
        LightPulseTrigger = 4,
    }
}
