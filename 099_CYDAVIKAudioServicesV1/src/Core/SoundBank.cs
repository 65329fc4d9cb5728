/*
 * Holds a bank asset's serialized sound configs and finds them by name. SoundConfig is the
 * per-sound record edited in the inspector; its properties only read back the serialized fields.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.AudioServices.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.AudioServices.V1.Core
{
    /// <summary>
    /// The bank asset of a "X-SoundBank" bundle: one config per sound, each with its clips.
    /// </summary>
    public class SoundBank : ScriptableObject, ISoundBank
    {
        [SerializeField] private List<SoundConfig> _sounds = new List<SoundConfig>();

        public ISoundConfig GetSoundConfig(string soundName)
        {
            // The first config with a matching name wins, so later duplicates are never found; an
            // unknown name gives null.
            return _sounds.Find(sound => sound.SoundName == soundName);
        }

        public ISoundConfig[] GetAllConfigs()
        {
            // ToArray returns a new array, so callers cannot change the stored list through it.
            return _sounds.ToArray();
        }
    }

    [Serializable]
    public class SoundConfig : ISoundConfig
    {
        [SerializeField] private string _soundName;
        [SerializeField] private string _layer;
        [SerializeField] private bool _loop;
        [SerializeField] private bool _destroyOnComplete;
        /// <summary>
        /// Pitch and volume ranges default to 1 to 1, so a new config plays at normal pitch and
        /// full volume; SoundFactory draws each value from its range and uses 1 when the max is 0
        /// or below.
        /// </summary>
        [SerializeField] private float _pitchMin = 1f;
        [SerializeField] private float _pitchMax = 1f;
        [SerializeField] private float _volumeMin = 1f;
        [SerializeField] private float _volumeMax = 1f;
        /// <summary>
        /// Start position in seconds that the factory sets on the sound's source.
        /// </summary>
        [SerializeField] private float _time;
        [SerializeField] private AudioOverlapType _overlapType;
        [SerializeField] private AudioOutputChannel _outputChannel;
        [SerializeField] private AudioClipPlayOrder _clipPlayOrder;
        /// <summary>
        /// Defaults to an empty array, for which RuntimeSoundBank picks no clip.
        /// </summary>
        [SerializeField] private AudioClip[] _clips = new AudioClip[0];

        public string SoundName => _soundName;
        public string Layer => _layer;
        public bool Loop => _loop;
        public bool DestroyOnComplete => _destroyOnComplete;
        public float PitchMin => _pitchMin;
        public float PitchMax => _pitchMax;
        public float VolumeMin => _volumeMin;
        public float VolumeMax => _volumeMax;
        public float Time => _time;
        public AudioOverlapType OverlapType => _overlapType;
        public AudioOutputChannel OutputChannel => _outputChannel;
        public AudioClipPlayOrder ClipPlayOrder => _clipPlayOrder;
        public AudioClip[] Clips => _clips;
    }
}
