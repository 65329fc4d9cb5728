/*
 * Wraps a loaded SoundBank so each GetSound finds the config by name and has the sound factory
 * build a new sound with one clip, chosen by the config's play order. The state for Sequential and
 * RandomExhaustive picks is kept here per sound name, so every sound this bank makes for a name
 * shares one sequence.
 */
using System.Collections.Generic;
using CYDAVIK.AudioServices.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.AudioServices.V1.Core
{
    /// <summary>
    /// Makes the sounds of a loaded bank, each play taking the clip its config's play order gives.
    /// </summary>
    public class RuntimeSoundBank : IRuntimeSoundBank
    {
        private readonly SoundBank _soundBank;
        private readonly ISoundFactory _soundFactory;
        /// <summary>
        /// Clips not yet played in the current RandomExhaustive round, by sound name.
        /// </summary>
        private readonly Dictionary<string, List<AudioClip>> _clipsLeft = new Dictionary<string, List<AudioClip>>();
        /// <summary>
        /// Index of the next clip for Sequential sounds, by sound name; a missing key reads as 0.
        /// </summary>
        private readonly Dictionary<string, int> _nextClip = new Dictionary<string, int>();

        public RuntimeSoundBank(SoundBank soundBank, ISoundFactory soundFactory)
        {
            _soundBank = soundBank;
            _soundFactory = soundFactory;
        }

        public ISoundBank SoundBank => _soundBank;

        public ISound GetSound(string soundName)
        {
            // An unknown name gives a null config and so a null sound, and no clip is picked.
            var config = _soundBank.GetSoundConfig(soundName) as SoundConfig;
            return config == null ? null : _soundFactory.Create(config, new[] { NextClip(config) });
        }

        public bool HasSound(string soundName)
        {
            return _soundBank.GetSoundConfig(soundName) != null;
        }

        public ISoundConfig[] GetAllConfigs()
        {
            return _soundBank.GetAllConfigs();
        }

        private AudioClip NextClip(SoundConfig config)
        {
            AudioClip[] clips = config.Clips;
            // A sound without clips gets a null clip, and its pick state is left untouched.
            if (clips == null || clips.Length == 0)
            {
                return null;
            }
            switch (config.ClipPlayOrder)
            {
                case AudioClipPlayOrder.Sequential:
                    // With 3 clips the first call reads 0 from the missing key and stores 1, so
                    // plays go 0, 1, 2, 0; the modulo on the read keeps a stored index inside a
                    // shorter clip list.
                    _nextClip.TryGetValue(config.SoundName, out int index);
                    _nextClip[config.SoundName] = (index + 1) % clips.Length;
                    return clips[index % clips.Length];
                case AudioClipPlayOrder.Random:
                    return clips[Random.Range(0, clips.Length)];
                case AudioClipPlayOrder.RandomExhaustive:
                    // A new round starts from a copy of all clips when none is stored or the last
                    // round used them all; each pick removes its clip, so no clip repeats until
                    // every one has played.
                    if (!_clipsLeft.TryGetValue(config.SoundName, out List<AudioClip> left) || left.Count == 0)
                    {
                        _clipsLeft[config.SoundName] = left = new List<AudioClip>(clips);
                    }
                    AudioClip clip = left[Random.Range(0, left.Count)];
                    left.Remove(clip);
                    return clip;
                // Default, and any value not listed above, plays the first clip.
                default:
                    return clips[0];
            }
        }
    }
}
