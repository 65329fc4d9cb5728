using System;
using CYDAVIK.AudioServices.V1.Events;
using UnityEngine;
using UnityEngine.Audio;

namespace CYDAVIK.AudioServices.V1.Interfaces
{
    /// <summary>
    /// One playable sound: a clip on its own audio source, raising Looped each time a looping play
    /// wraps, Completed when a play ends by itself and StateChanged when it starts or stops.
    /// </summary>
    public interface ISound
    {
        event EventHandler<SoundLoopedEventArgs> Looped;
        event EventHandler<SoundCompletedEventArgs> Completed;
        event EventHandler<SoundStateChangedEventArgs> StateChanged;
        string SoundName { get; set; }
        string Layer { get; set; }
        bool Loop { get; set; }
        bool DestroyOnComplete { get; set; }
        bool IsDestroyed { get; }
        bool IsPlaying { get; }
        float Pitch { get; set; }
        float Time { get; set; }

        void SetClip(AudioClip audioClip);
        void SetAudioMixerGroup(AudioMixerGroup audioMixerGroup);
        void SetParent(Transform parent);
        void Set3DPosition(Vector3 position);
        void Play();
        void Pause();
        void Unpause();
        void Stop();
        void Unload();
    }
}
