/*
 * Holds the activity's rounds, card sprites and phoneme blend values in one service, so later
 * lookups read whatever the three Set methods stored. Each setter only replaces a reference and
 * returns an already resolved promise, so callers can chain it with other promise steps. The
 * getters dereference the stored object directly, so each setter must run before its getter is
 * called.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.SoundBlaster.ScriptableDictionaries;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.GameData
{
    internal class GameDataService : IGameDataService
    {
        /// <summary>
        /// Injected rather than constructed, and used only for the warning when a sprite name has
        /// no entry.
        /// </summary>
        [Inject] private ILogService _logService;

        private SpriteDictionary _cardSprites;
        private PhonemeBlendDataPayload _phonemeBlendData;
        public LevelDataPayload LevelDataPayload { get; private set; }

        public IPromise SetLevelData(LevelDataPayload levelData)
        {
            LevelDataPayload = levelData;
            // This reads Rounds.Length, so a null payload or a null round array fails here instead
            // of at a later use.
            Debug.Log("LevelDataPayload.Rounds is " + LevelDataPayload.Rounds.Length);
            return Promise.Resolved();
        }

        public IPromise SetCardSprites(SpriteDictionary spriteDictionary)
        {
            _cardSprites = spriteDictionary;
            return Promise.Resolved();
        }
        
        public Sprite GetCardSprite(string name)
        {
            if (_cardSprites.TryGetValue(name, out var texture))
            {
                return texture;
            }
            
            // A missing name logs a warning and returns null, so callers must handle a null
            // sprite.
            _logService.Warn($"Sprite with name {name} not found in dictionary.");
            return null;
        }

        public IPromise SetPhonemeBlendValues(PhonemeBlendDataPayload phonemeBlendData)
        {
            _phonemeBlendData = phonemeBlendData;
            return Promise.Resolved();
        }

        public int GetPhonemeBlendValue(string sound)
        {
            // A sound absent from the table returns 0, which callers cannot tell apart from a
            // sound stored with the value 0.
            if (!_phonemeBlendData.BlendValues.TryGetValue(sound, out var value))
            {
                return 0;
            }

            return value;
        }
    }
}
