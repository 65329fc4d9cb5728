/*
 * Inactivity prompt states passed to ISoundSliderInactivityService.SetState, with None as the zero
 * default.
 */
namespace CYDAVIK.Mastery.Reading.SoundSlider
{
	public enum InactivityState
	{
		None = 0,
		TapToFindOutWhatAnimalEndsWithTheSoundX = 1,
		TapToHearThisSound = 2,
		DragTheSoundToThisLane = 3,
		DragTheSoundToTheLaneWithTheMatchingLetter = 4,
		DragTheSoundToTheLaneWithTheMatchingLetters = 5,
		FindTheLetterThatMatchesTheSoundX = 6,
		FindTheLettersThatMatchTheSoundX = 7,
	}
}
