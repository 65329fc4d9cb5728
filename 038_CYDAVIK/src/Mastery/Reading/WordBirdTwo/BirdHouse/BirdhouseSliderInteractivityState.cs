/*
 * The four input modes the birdhouse slider handler switches between.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
	public enum BirdhouseSliderInteractivityState
	{
		NoInteraction,
		DraggableWithResponse,
		DraggableWithoutResponse,
		Clickable,
	}
}
