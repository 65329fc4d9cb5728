/*
 * Names the bird house, pendulum, button, door and slider animator parameters, the hatch flag, and
 * pendulum side tags.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
	public enum BirdHouseAnimationNames
	{
		ResetTrigger,
		BirdHouseIdleTrigger,
		BirdHouseShakeTrigger,
		PendulumIdleTrigger,
		PendulumUpTrigger,
		PendulumSwingTrigger,
		HatchOpenFlag,
		ButtonDownTrigger,
		ButtonUpTrigger,
		DoorsOpenTrigger,
		DoorsCloseTrigger,
		SliderStartTrigger,
		SliderFinishTrigger,
		PendulumRightTag,
		PendulumLeftTag,
		PendulumIdleTag
	}
}
