/*
 * Defines slider interaction modes, numbered zero to three, and the Elkonin tray's lock mode.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
	public enum BirdhouseSliderInteractivityState
	{
		NoInteraction = 0x00000000,
		DraggableWithResponse = 0x00000001,
		DraggableWithoutResponse = 0x00000002,
		Clickable = 0x00000003,
	}

	public enum ElkoninBoxTrayMode
	{
		FreeForm,
		Locked
	}
}
