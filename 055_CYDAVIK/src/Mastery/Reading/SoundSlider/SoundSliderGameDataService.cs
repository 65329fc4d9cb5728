/*
 * Holds the level data payload, which only this class can assign, and gets its log service by
 * field injection.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
	internal class SoundSliderGameDataService : ISoundSliderGameDataService
	{
		public SoundSliderGameDataPayload LevelDataPayload { get; private set; }
		
		[Inject] 
		private ILogService _logService;
	}
}
