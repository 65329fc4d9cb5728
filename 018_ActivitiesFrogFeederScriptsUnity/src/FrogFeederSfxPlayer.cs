/*
 * Plays voice-over and sound effects by routing each address to one of two caller-supplied
 * delegates. Initialize must supply the AddressableLoader before LoadVoClips runs. Clips loaded
 * there are cached by address. PlayAudio hands a cached clip to PlayLoadedAudio and otherwise
 * passes the bare address to PlayUnloadedAudio. If the chosen delegate is unset, nothing plays.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Activities.FrogFeeder.Scripts.Unity
{
    public class FrogFeederSfxPlayer : MonoBehaviour
    {
        public delegate UniTask PlayLoadedAudioDelegate(AudioClip audioClip, MixerGroupNames mixerGroupNames);
        public delegate UniTask PlayUnloadedAudioDelegate(string audioAddress, MixerGroupNames mixerGroupNames);

        public PlayLoadedAudioDelegate PlayLoadedAudio;
        public PlayUnloadedAudioDelegate PlayUnloadedAudio;
    
        private AddressableLoader _addressableLoader;

        /// <summary>
        /// Filled only by LoadVoClips; an address found here always takes the loaded-clip path.
        /// </summary>
        private Dictionary<string, AudioClip> _loadedAudioClips = new Dictionary<string, AudioClip>();

        public void Initialize(AddressableLoader addressableLoader)
        {
            _addressableLoader = addressableLoader;
        }

        public async UniTask LoadVoClips(string[] voAddresses)
        {
            List<Task<AudioClip>> tasks = new List<Task<AudioClip>>();
            List<string> pendingAddresses = new List<string>();

            foreach (string addr in voAddresses)
            {
                // Skips addresses already cached or already queued in this call, so a repeated
                // address starts only one load and the later Add cannot throw on a duplicate key.
                if (!_loadedAudioClips.ContainsKey(addr) && !pendingAddresses.Contains(addr))
                {
                    pendingAddresses.Add(addr);
                    tasks.Add(_addressableLoader.LoadAssetAsync<AudioClip>(addr).AsTask());
                }
            }

            await Task.WhenAll(tasks);

            // tasks and pendingAddresses were appended in step, so index i pairs each address with
            // its own load result.
            for (int i = 0; i < pendingAddresses.Count; i++)
            {
                _loadedAudioClips.Add(pendingAddresses[i], tasks[i].Result);
            }
        }

        /// <summary>
        /// Clearing the delegates stops later playback requests from reaching their targets after
        /// destruction.
        /// </summary>
        private void OnDestroy()
        {
            PlayLoadedAudio = null;
            PlayUnloadedAudio = null;
        }

        public async UniTask PlayVo(string voAddress)
        {
            await PlayAudio(voAddress, MixerGroupNames.VO);
        }

        public async UniTask PlaySfx(string sfxAddress)
        {
            await PlayAudio(sfxAddress, MixerGroupNames.SFX);
        }

        private async UniTask PlayAudio(string audioAddress, MixerGroupNames mixerGroupName)
        {
            // A cached clip never falls back to PlayUnloadedAudio, even when PlayLoadedAudio is
            // null.
            if (_loadedAudioClips.ContainsKey(audioAddress))
            {
                if (PlayLoadedAudio != null)
                    await PlayLoadedAudio(_loadedAudioClips[audioAddress], mixerGroupName);

                return;
            }

            if (PlayUnloadedAudio != null)
                await PlayUnloadedAudio(audioAddress, mixerGroupName);
        }
    }
}
