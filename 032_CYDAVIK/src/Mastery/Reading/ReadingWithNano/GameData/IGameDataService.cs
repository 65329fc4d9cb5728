/*
 * Declares storage for the current level's data and for per-sound phoneme blend values, which are
 * set through promise-returning calls and read back one sound at a time.
 */
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.GameData
{
  internal interface IGameDataService
  {
    LevelDataPayload LevelDataPayload { get;}
    IPromise SetLevelData(LevelDataPayload levelData);
    IPromise SetPhonemeBlendValues(PhonemeBlendDataPayload phonemeBlendData);
    int GetPhonemeBlendValue(string sound);
  }
}
