/*
 * Declares the game data store. It exposes LevelDataPayload and has setters that each take a
 * payload (level data, card sprites, blend and final-word values) and return a promise. Its
 * lookups take a name, sound, word or sequence number and return a sprite, an int, an array of
 * float intervals or a string.
 */
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData
{
    internal interface IGameDataService
    {
        LevelDataPayload LevelDataPayload { get; }
        IPromise SetLevelData(LevelDataPayload levelData);
        IPromise SetCardSprites(SpriteDictionary spriteDictionary);
        IPromise SetElongatedWordBlendValues(ElongatedWordBlendDataPayload elongatedWordBlendData);
        IPromise SetPhonemeBlendValues(PhonemeBlendDataPayload phonemeBlendData);
        IPromise SetFinalWordPhonemeValues(FinalWordPhonemeDataPayload finalWordPhonemeData);
        Sprite GetCardSprite(string name);
        int GetPhonemeBlendValue(string sound);
        int GetElongatedSequenceBlendValue(string word);
        float[] GetElongatedSequencePhonemeIntervals(int sequence);
        string GetFinalWordPhonemeBlendValue(string word);
    }
}
