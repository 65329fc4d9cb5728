/*
 * Wraps a runtime sound bank so callers get game-SDK sounds and configs, caching one GameSound and
 * its config for each sound name. GetSound returns the cached sound until that sound reports it is
 * destroyed. It then fetches a fresh sound from the runtime bank and reuses the cached config.
 * GetAllConfigs walks every config in the runtime bank and goes through GetSound for each one, so
 * it fills the cache as a side effect.
 */
using System.Collections.Generic;
using CYDAVIK.AudioServices.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Games.Sounds
{
    public class GameSoundBank : IGameSoundBank
    {
        private readonly IRuntimeSoundBank _runtimeSoundBank;
        private readonly Dictionary<string, KeyValuePair<IGameSound, IGameSoundConfig>> _cachedSoundsAndConfigs;
        
        private readonly ILogService _logService;

        public GameSoundBank(IRuntimeSoundBank runtimeSoundBank, ILogService logService)
        {
            _logService = logService;
            
            // When the runtime bank is null, the error is logged and the constructor returns with
            // neither the bank nor the cache assigned.
            if (runtimeSoundBank == null)
            {
                _logService.Fatal("RuntimeSoundBank is null. Please ensure asset is correctly loaded.");
                
                return;
            }
            _runtimeSoundBank = runtimeSoundBank;
            _cachedSoundsAndConfigs = new Dictionary<string, KeyValuePair<IGameSound, IGameSoundConfig>>();
        }
        
        public IGameSound GetSound(string soundName)
        {
            return GetSound(soundName, out _);
        }

        public IGameSound GetSound(string soundName, out IGameSoundConfig config)
        {
            // config starts as null, so every early return, including a null name or an unknown
            // sound, yields a null config.
            config = null;
            if (soundName == null)
            {
                return null;
            }
            if (_cachedSoundsAndConfigs.TryGetValue(soundName, out KeyValuePair<IGameSound, IGameSoundConfig> keyValuePair))
            {
                config = keyValuePair.Value;
                if (!keyValuePair.Key.IsDestroyed)
                {
                    return keyValuePair.Key;
                }
                // A destroyed sound is evicted from the cache, but its config stays in the local
                // variable and is reused below.
                _cachedSoundsAndConfigs.Remove(soundName);
            }
            
            ISound sound = _runtimeSoundBank.GetSound(soundName);
            if (sound == null) 
            {
                return null;
            }
            
            // Example: the first request for a name builds a new config; once that sound is
            // destroyed, the next request keeps the old config and only wraps a new sound.
            if (config == null)
            {
                ISoundConfig soundConfig = _runtimeSoundBank.SoundBank.GetSoundConfig(soundName);
                config = new GameSoundConfig(soundConfig);
            }

            GameSound gameSound = new GameSound(sound);
            _cachedSoundsAndConfigs.Add(soundName, new KeyValuePair<IGameSound, IGameSoundConfig> (gameSound, config));
            
            return gameSound;
        }

        public bool HasSound(string soundName)
        {
            return _runtimeSoundBank.HasSound(soundName);
        }

        public IGameSoundConfig[] GetAllConfigs()
        {
            ISoundConfig[] rawConfigs = _runtimeSoundBank.GetAllConfigs();
            IGameSoundConfig[] configs = new IGameSoundConfig[rawConfigs.Length];
            for (int i = 0; i < rawConfigs.Length; i++)
            {
                // This will also set the cached config for each sound
                GetSound(rawConfigs[i].SoundName, out IGameSoundConfig config);
                // A slot holds null when the runtime bank returned no sound for that name.
                configs[i] = config;
            }
            return configs;
        }
    }
}
