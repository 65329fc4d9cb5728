/*
 * Stores the level payload, card sprites and three blend tables as they arrive; each setter
 * overwrites the previous reference and returns an already resolved promise so loading steps can
 * be chained. Getters look keys up through one shared helper, which warns and returns the type's
 * default when a table is unset or lacks the key. A getter called before its setter therefore gets
 * 0, null or an empty array plus a warning, and callers must handle those values.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData
{
    /// <summary>
    /// Holds the level data and lookup tables; each setter replaces earlier data and resolves at once.
    /// A key missing from a table gives 0 (or null) and a warning.
    /// </summary>
    internal class GameDataService : IGameDataService
    {
        [Inject] private ILogService _logService;

        /// <summary>
        /// Null until SetCardSprites runs, which is why GetCardSprite checks it before the lookup.
        /// </summary>
        private SpriteDictionary _cardSprites;
        private ElongatedWordBlendDataPayload _elongatedWordBlendData;
        private PhonemeBlendDataPayload _phonemeBlendData;
        private FinalWordPhonemeDataPayload _finalWordPhonemeData;

        public LevelDataPayload LevelDataPayload { get; private set; }

        public IPromise SetLevelData(LevelDataPayload levelData)
        {
            LevelDataPayload = levelData;
            return Promise.Resolved();
        }

        public IPromise SetCardSprites(SpriteDictionary spriteDictionary)
        {
            _cardSprites = spriteDictionary;
            return Promise.Resolved();
        }

        public IPromise SetElongatedWordBlendValues(ElongatedWordBlendDataPayload elongatedWordBlendData)
        {
            _elongatedWordBlendData = elongatedWordBlendData;
            return Promise.Resolved();
        }

        public IPromise SetPhonemeBlendValues(PhonemeBlendDataPayload phonemeBlendData)
        {
            _phonemeBlendData = phonemeBlendData;
            return Promise.Resolved();
        }

        public IPromise SetFinalWordPhonemeValues(FinalWordPhonemeDataPayload finalWordPhonemeData)
        {
            _finalWordPhonemeData = finalWordPhonemeData;
            return Promise.Resolved();
        }

        public Sprite GetCardSprite(string name)
        {
            if (_cardSprites != null && _cardSprites.TryGetValue(name, out var sprite))
            {
                return sprite;
            }

            _logService.Warn($"Sprite with name {name} not found in dictionary.");
            return null;
        }

        public int GetPhonemeBlendValue(string sound)
        {
            // The ?. keeps an unset payload from being dereferenced; Find then treats the null
            // table like a missing key.
            return Find(_phonemeBlendData?.BlendValues, sound, "phoneme blend value");
        }

        public int GetElongatedSequenceBlendValue(string word)
        {
            return Find(_elongatedWordBlendData?.BlendValues, word, "elongated sequence");
        }

        public float[] GetElongatedSequencePhonemeIntervals(int sequence)
        {
            // Find gives null for an unknown sequence, so ?? turns it into an empty array and a
            // caller looping over the intervals does nothing.
            return Find(_elongatedWordBlendData?.PhonemeIntervals, sequence, "phoneme intervals") ?? new float[0];
        }

        public string GetFinalWordPhonemeBlendValue(string word)
        {
            return Find(_finalWordPhonemeData?.BlendValues, word, "final word phoneme");
        }

        /// <summary>
        /// Returns the stored value when the table exists and holds the key; otherwise it warns
        /// with the label and key, e.g. "No phoneme blend value for k.", and returns default: 0 for
        /// ints, null for strings and arrays.
        /// </summary>
        private TValue Find<TKey, TValue>(System.Collections.Generic.IDictionary<TKey, TValue> table, TKey key, string what)
        {
            if (table != null && table.TryGetValue(key, out var value))
            {
                return value;
            }

            _logService.Warn($"No {what} for {key}.");
            return default;
        }
    }
}
