/*
 * Holds the level rounds, per-sound blend values and per-sound onset delays that the activity
 * supplies, and answers lookups keyed by a sound string. Each setter stores its payload and
 * returns an already-resolved promise, so the caller can chain it straight away. Both getters need
 * their matching setter to have run first, or they throw on the null payload.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.GameData
{
    internal class GameDataService : IGameDataService
    {
        [Inject]
        private ILogService _logService;

        public LevelDataPayload LevelDataPayload { get; private set; }

        private PhonemeBlendDataPayload _phonemeBlendData;
        private OnsetDelayDataPayload _onsetDelayData;

        public IPromise SetLevelData(LevelDataPayload levelData)
        {
            LevelDataPayload = levelData;
            // Reads Rounds.Length after the property is replaced, so a null payload or null Rounds
            // throws here.
            Debug.Log("LevelDataPayload.Rounds is " + LevelDataPayload.Rounds.Length);
            return Promise.Resolved();
        }

        public IPromise SetPhonemeBlendValues(PhonemeBlendDataPayload phonemeBlendData)
        {
            _phonemeBlendData = phonemeBlendData;
            return Promise.Resolved();
        }

        public IPromise SetOnsetDelay(OnsetDelayDataPayload onsetDelayData)
        {
            _onsetDelayData = onsetDelayData;
            return Promise.Resolved();
        }

        public int GetPhonemeBlendValue(string sound)
        {
            // A missing sound gives 0: with BlendValues {"a": 2}, "a" gives 2 and "b" gives 0.
            if (!_phonemeBlendData.BlendValues.TryGetValue(sound, out int blendValue))
            {
                return 0;
            }

            return blendValue;
        }

        public float GetOnsetDelay(string sound)
        {
            if (!_onsetDelayData.DelayValues.TryGetValue(sound, out float onsetDelay))
            {
                // A missing sound falls back to 0.7, unlike the blend lookup's 0.
                return 0.7f;
            }

            return onsetDelay;
        }
    }
}
