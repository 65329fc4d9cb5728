/*
 * Exposes the game's loaded level data payload as a read-only property.
 */
namespace CYDAVIK.Mastery.Reading.SoundSlider {
	internal interface ISoundSliderGameDataService {
		SoundSliderGameDataPayload LevelDataPayload { get; }
	}
}
