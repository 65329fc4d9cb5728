/*
 * Gameplay modes: teaching, boss and review, with explicit values starting at zero.
 */
namespace CYDAVIK.Mastery.Reading.SoundSlider
{
	internal enum SoundSliderGameplayStrategy
	{
		Teaching = 0,
		Boss = 1,
		Review = 2,
	}
}
