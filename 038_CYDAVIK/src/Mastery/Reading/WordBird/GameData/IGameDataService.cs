/*
 * Exposes the current level data payload and sets a new one through SetLevelData, which returns a
 * promise.
 */
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.WordBird.GameData
{
	internal interface IGameDataService
	{
		LevelDataPayload LevelDataPayload { get; }
		IPromise SetLevelData(LevelDataPayload levelData);
	}
}
