/*
 * Declares the game data service: setters that store level data, phoneme blend values and card
 * sprites, each returning an IPromise, and lookups that read a blend value by sound or a sprite by
 * name.
 */
using CYDAVIK.Mastery.Reading.SoundBlaster.ScriptableDictionaries;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.GameData
{
    internal interface IGameDataService
    {
        LevelDataPayload LevelDataPayload { get; }
        IPromise SetLevelData(LevelDataPayload levelData);
        IPromise SetPhonemeBlendValues(PhonemeBlendDataPayload phonemeBlendData);
        int GetPhonemeBlendValue(string sound);
        IPromise SetCardSprites(SpriteDictionary spriteDictionary);
        Sprite GetCardSprite(string name);
    }
}
