using CYDAVIK.AudioServices.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.AudioServices.V1.Core
{
    /// <summary>
    /// Makes a sound from its config: pitch and volume drawn from the config's ranges, the first clip set.
    /// </summary>
    public class SoundFactory : ISoundFactory
    {
        public ISound Create(ISoundConfig config, AudioClip[] clips)
        {
            var sound = new GameObject(config.SoundName).AddComponent<Sound>();
            sound.SoundName = config.SoundName;
            sound.Layer = config.Layer;
            sound.Loop = config.Loop;
            sound.DestroyOnComplete = config.DestroyOnComplete;
            sound.SetClip(clips != null && clips.Length > 0 ? clips[0] : null);
            sound.Pitch = config.PitchMax > 0f ? Random.Range(config.PitchMin, config.PitchMax) : 1f;
            sound.GetComponent<AudioSource>().volume = config.VolumeMax > 0f ? Random.Range(config.VolumeMin, config.VolumeMax) : 1f;
            sound.Time = config.Time;
            return sound;
        }
    }
}
