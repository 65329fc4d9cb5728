/*
 * Plays one clip on an AudioSource added lazily to its own GameObject, keeping its own playing and
 * paused flags instead of reading the source alone. Play, Pause, Unpause and Stop update those
 * flags and raise StateChanged. Each frame Update compares the flags with the source: a play the
 * flags still count as running that the source has finished is either restarted (Loop, raising
 * Looped) or ended (raising StateChanged, then Completed).
 */
using System;
using CYDAVIK.AudioServices.V1.Events;
using CYDAVIK.AudioServices.V1.Interfaces;
using UnityEngine;
using UnityEngine.Audio;

namespace CYDAVIK.AudioServices.V1.Core
{
    /// <summary>
    /// A sound on its own GameObject and AudioSource. A play that reaches the clip's end restarts
    /// (Looped) when Loop is set, otherwise it ends (Completed).
    /// </summary>
    public class Sound : MonoBehaviour, ISound
    {
        public event EventHandler<SoundLoopedEventArgs> Looped;
        public event EventHandler<SoundCompletedEventArgs> Completed;
        public event EventHandler<SoundStateChangedEventArgs> StateChanged;

        /// <summary>
        /// Created on first access through Source, so any member that touches it may add the
        /// component.
        /// </summary>
        private AudioSource _source;
        /// <summary>
        /// _playing is set by Play and cleared by Stop or a natural end; _paused only has meaning
        /// while _playing is true.
        /// </summary>
        private bool _playing;
        private bool _paused;

        public string SoundName { get; set; }
        public string Layer { get; set; }
        public bool Loop { get; set; }
        public bool DestroyOnComplete { get; set; }
        /// <summary>
        /// Unity's overloaded equality makes this true once the object is destroyed, although the
        /// C# reference still exists.
        /// </summary>
        public bool IsDestroyed => this == null;
        public bool IsPlaying => _playing && !_paused;

        public float Pitch
        {
            get => Source.pitch;
            set => Source.pitch = value;
        }

        public float Time
        {
            get => Source.time;
            set => Source.time = value;
        }

        private AudioSource Source
        {
            get
            {
                if (_source == null)
                {
                    _source = gameObject.AddComponent<AudioSource>();
                    // Turned off so the source only sounds when Play is called.
                    _source.playOnAwake = false;
                }
                return _source;
            }
        }

        public void SetClip(AudioClip audioClip)
        {
            Source.clip = audioClip;
        }

        public void SetAudioMixerGroup(AudioMixerGroup audioMixerGroup)
        {
            Source.outputAudioMixerGroup = audioMixerGroup;
        }

        public void SetParent(Transform parent)
        {
            transform.SetParent(parent, false);
        }

        public void Set3DPosition(Vector3 position)
        {
            transform.position = position;
            // Setting a position also makes the source fully 3D, and nothing here sets it back.
            Source.spatialBlend = 1f;
        }

        public void Play()
        {
            // Play raises StateChanged(true) even when the sound is already playing, and it clears
            // a pause.
            Source.Play();
            _playing = true;
            _paused = false;
            StateChanged?.Invoke(this, new SoundStateChangedEventArgs(true));
        }

        public void Pause()
        {
            // Does nothing unless a play is running and not already paused.
            if (!IsPlaying)
            {
                return;
            }
            Source.Pause();
            _paused = true;
            StateChanged?.Invoke(this, new SoundStateChangedEventArgs(false));
        }

        public void Unpause()
        {
            // Acts only on a play that is currently paused.
            if (!_playing || !_paused)
            {
                return;
            }
            Source.UnPause();
            _paused = false;
            StateChanged?.Invoke(this, new SoundStateChangedEventArgs(true));
        }

        public void Stop()
        {
            // Stopping an idle sound raises no event.
            if (!_playing)
            {
                return;
            }
            Source.Stop();
            _playing = false;
            _paused = false;
            StateChanged?.Invoke(this, new SoundStateChangedEventArgs(false));
        }

        public void Unload()
        {
            // Stopping first lets listeners get StateChanged(false) before the object is
            // destroyed.
            Stop();
            Destroy(gameObject);
        }

        private void Update()
        {
            // A paused source also reports isPlaying false, so the IsPlaying check keeps a pause
            // from being taken for the end of the clip.
            if (!IsPlaying || Source.isPlaying)
            {
                return;
            }
            if (Loop)
            {
                // _playing stays set, so a looping sound raises Looped on each wrap and never
                // Completed.
                Source.Play();
                Looped?.Invoke(this, SoundLoopedEventArgs.Empty);
                return;
            }
            // _playing is cleared before the events, so handlers of StateChanged(false) and
            // Completed see IsPlaying as false.
            _playing = false;
            StateChanged?.Invoke(this, new SoundStateChangedEventArgs(false));
            Completed?.Invoke(this, SoundCompletedEventArgs.Empty);
        }
    }
}
