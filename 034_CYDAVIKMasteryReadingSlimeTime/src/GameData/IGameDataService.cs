/*
 * Holds level data and per-sound values: the setters return promises, the getters look values up
 * by sound, and GameEntryManager feeds SetLevelData with the started activity's data.
 */
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SlimeTime.GameData
{
	internal interface IGameDataService
	{
		LevelDataPayload LevelDataPayload{ get; }

		IPromise SetLevelData(LevelDataPayload levelData);

		IPromise SetPhonemeBlendValues(PhonemeBlendDataPayload phonemeBlendData);

		IPromise SetOnsetDelay(OnsetDelayDataPayload onsetDelayData);


		int GetPhonemeBlendValue(string sound);

		float GetOnsetDelay(string sound);
	}
}
