/*
 * Builds a game-SDK sound bank for a named bank in an asset bundle: it resolves the runtime bank
 * and wraps it together with the injected log service. Each call creates a new GameSoundBank, so
 * calls do not share a sound cache.
 */
using CYDAVIK.AudioServices.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Games.Sounds
{
    public class GameSoundBankResolver : IGameSoundBankResolver
    {
        private readonly ISoundBankResolver _soundBankResolver;

        [Inject]
        private ILogService _logService;
        
        public GameSoundBankResolver(ISoundBankResolver soundBankResolver)
        {
            _soundBankResolver = soundBankResolver;
        }
        
        public IGameSoundBank GetSoundBank(AssetBundle assetBundle, string bankName)
        {
            return new GameSoundBank(_soundBankResolver.GetSoundBank(assetBundle, bankName), _logService);
        }
    }
}
