/*
 * Plays UI sounds by id from SoundConfig assets loaded through addressables. Initialize builds
 * each config key from an id in the list and loads the asset with persistence. It then stores the
 * asset in a map keyed by that id. Play looks the id up in the map and passes the config to the
 * shared audio service. Initialize must complete before Play, because until then the map is null
 * and Play would throw.
 */
using System.Collections.Generic;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using CYDAVIK.MasteryUI.API.Audio;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Zenject;

namespace CYDAVIK.MasteryUI.Audio
{
    public class MasteryUIAudioService : IMasteryUIAudioService
    {
        private readonly List<string> _audioClipsToInitialize =new List<string>{ MasteryUIAudioIds.AudioClick };
        /// <summary>
        /// For the id "SFXClick" this format gives "MasteryUI_SFXClickAudioConfig".
        /// </summary>
        private const string _audioConfigAddressableKeyFormat = "MasteryUI_{0}AudioConfig";

        /// <summary>
        /// A null map means Initialize has not run yet; the map is assigned before any load starts.
        /// </summary>
        private Dictionary<string, SoundConfig> _audioConfigurationsMap;
        
        private AudioService.AudioService _audioService;
        private AddressableLoader _addressableLoader;

        [Inject]
        public void InjectDependencies(AudioService.AudioService audioService,  AddressableLoader addressableLoader)
        {
            _audioService = audioService;
            _addressableLoader = addressableLoader;
        }

        public async UniTask Initialize()
        {
            // Later calls return at once, including calls made while the first call is still
            // loading, and those calls may then see a partly filled map.
            if (_audioConfigurationsMap != null)
            {
                return;
            }

            _audioConfigurationsMap = new Dictionary<string, SoundConfig>();
            
            foreach (var audioClipId in _audioClipsToInitialize)
            {
                var soundConfigAddressableKey = string.Format(_audioConfigAddressableKeyFormat, audioClipId);
                var soundConfig = await _addressableLoader.LoadAssetAsyncAndPersist<SoundConfig>(soundConfigAddressableKey);
                // Add throws if the same id appears twice in the list.
                _audioConfigurationsMap.Add(audioClipId, soundConfig);
            }
        }
        
        public SoundPlayInstance Play(string audioId)
        {
            // An unknown id logs an error and returns null, so callers must handle a null result.
            if (!_audioConfigurationsMap.ContainsKey(audioId))
            {
                Debug.LogError($"MasteryUIAudioService: Cannot find audioId {audioId}");
                return null;
            }
            return _audioService.PlaySound(_audioConfigurationsMap[audioId]);
        }
    }
}
