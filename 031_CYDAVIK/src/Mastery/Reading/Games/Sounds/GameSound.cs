/*
 * Adapts an audio-service sound to the game SDK's sound interface. Most members forward directly
 * to the wrapped Sound. The constructor subscribes to the sound's looped, state-changed and
 * completed events and re-raises them as game-sound events, with this wrapper as the sender.
 * Unload releases the sound and unsubscribes, and a completion on a sound with DestroyOnComplete
 * set calls Unload automatically. The wrapper keeps no state of its own beyond the wrapped sound.
 */
using CYDAVIK.AudioServices.V1.Events;
using CYDAVIK.AudioServices.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Interfaces;
using UnityEngine;
using UnityEngine.Audio;

namespace CYDAVIK.Mastery.Reading.Games.Sounds
{
    public class GameSound : IGameSound
    {
        public event GameSoundLoopedHandler Looped;
        public event GameSoundCompletedHandler Completed;
        public event GameSoundStateChangedEventHandler StateChanged;

        public ISound Sound { get; private set; }

        public GameSound(ISound sound)
        {
            // No-op handlers let the three events be invoked without null checks.
            Looped = (_, __) => { };
            Completed = (_, __) => { };
            StateChanged = (_, __) => { };

            Sound = sound;
            AddListeners();
        }

        public string SoundName
        {
            get => Sound.SoundName;
            set => Sound.SoundName = value;
        }

        public string Layer
        {
            get => Sound.Layer;
            set => Sound.Layer = value;
        }

        public bool Loop
        {
            get => Sound.Loop;
            set => Sound.Loop = value;
        }

        public bool DestroyOnComplete
        {
            get => Sound.DestroyOnComplete;
            set => Sound.DestroyOnComplete = value;
        }

        public bool IsDestroyed => Sound.IsDestroyed;

        public bool IsPlaying => Sound.IsPlaying;

        public float Pitch
        {
            get => Sound.Pitch;
            set => Sound.Pitch = value;
        }

        public float Time
        {
            get => Sound.Time;
            set => Sound.Time = value;
        }

        public AudioSource AudioSource
        {
            get
            {
                // Only the concrete audio-service Sound exposes a component; any other ISound
                // implementation yields null here.
                var sound = Sound as CYDAVIK.AudioServices.V1.Core.Sound;
                return sound != null ? sound.GetComponent<AudioSource>() : null;
            }
        }

        public void Pause()
        {
            Sound.Pause();
        }

        public void Unpause()
        {
            Sound.Unpause();
        }

        public void Play()
        {
            Sound.Play();
        }

        public void Set3DPosition(Vector3 position)
        {
            Sound.Set3DPosition(position);
        }

        public void SetAudioMixerGroup(AudioMixerGroup audioMixerGroup)
        {
            Sound.SetAudioMixerGroup(audioMixerGroup);
        }

        public void SetClip(AudioClip audioClip)
        {
            Sound.SetClip(audioClip);
        }

        public void SetParent(Transform parent)
        {
            Sound.SetParent(parent);
        }

        public void Stop()
        {
            Sound.Stop();
        }

        public void Unload()
        {
            Sound.Unload();
            // After this unsubscribe, no further events from that sound reach this wrapper.
            RemoveListeners();
        }

        private void AddListeners()
        {
            // Removing each handler before adding it keeps a repeated call from subscribing the
            // same handler twice.
            Sound.Looped -= OnSoundLooped;
            Sound.Looped += OnSoundLooped;
            Sound.StateChanged -= OnSoundStateChanged;
            Sound.StateChanged += OnSoundStateChanged;
            Sound.Completed -= OnSoundCompleted;
            Sound.Completed += OnSoundCompleted;
        }

        private void RemoveListeners()
        {
            Sound.Looped -= OnSoundLooped;
            Sound.StateChanged -= OnSoundStateChanged;
            Sound.Completed -= OnSoundCompleted;
        }

        private void OnSoundLooped(object sender, SoundLoopedEventArgs args)
        {
            Looped.Invoke(this, GameSoundLoopedEventArgs.Empty);
        }
        
        private void OnSoundCompleted(object sender, SoundCompletedEventArgs args)
        {
            // Completed is raised before any unload, so listeners run while the sound is still
            // loaded.
            Completed.Invoke(this, GameSoundCompletedEventArgs.Empty);

            if (DestroyOnComplete)
            {
                Unload();
            }
        }
        
        private void OnSoundStateChanged(object sender, SoundStateChangedEventArgs args)
        {
            // The playing flag maps to the shared args objects: true gives Started and false gives
            // Stopped.
            StateChanged.Invoke(this, args.IsPlaying ? GameSoundStateChangedEventArgs.Started : GameSoundStateChangedEventArgs.Stopped);
        }
    }
}
