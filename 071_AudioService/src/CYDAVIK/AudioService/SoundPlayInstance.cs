using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.AudioService
{
    /// <summary>
    /// A SoundPlayInstance represents an instance of a playing audio sound effect. You can configure how the sound plays, when it stops, restarts, etc. You can also freely manipulate the pitch, volume, and time of the sound, as well as add listeners to certain events like when the sound completes or stops.
    /// </summary>
    public class SoundPlayInstance
    {
        /// <summary>
        /// SoundConfig base data object.
        /// </summary>
        public SoundConfig SoundConfig { get; private set; }
        /// <summary>
        /// Controls the AudioSource volume data on this sound play instance.
        /// </summary>
        public float Volume
        {
            get => _volume;
            set
            {
                // Out-of-range values are clamped to 0..1 before comparing, so setting 1.5 twice
                // only triggers one volume update.
                float adjustedValue = Mathf.Clamp(value, 0f, 1f);
                if (adjustedValue != _volume)
                {
                    _volume = adjustedValue;
                    // Pushes the new value straight to the AudioSource, combined with the current
                    // mixer group volume.
                    OnVolumeChanged();
                }
            }
        }
        /// <summary>
        /// Controls the timeScale of the audio clip created for this sound play instance. A higher value will "speed up" the playback of the sound, and vice versa for lowering its value.
        /// </summary>
        public float CurrentPitch
        {
            get
            {
                // Without a clip the pitch reads as normal speed, 1.
                float result = 1f;
                if (_audioTrackClip != null)
                {
                    result = (float)_audioTrackClip.timeScale;
                }

                return result;
            }
            // Pitch is clamped to 0.1..3 and applied as the clip timeScale, so it changes both
            // playback speed and tone.
            set => SetPitchAndTiming(Mathf.Clamp(value, SoundConfig.MinAllowedPitch, SoundConfig.MaxAllowedPitch));
        }
        /// <summary>
        /// Gets the current playback position of the sound in seconds.
        /// </summary>
        public float Time
        {
            get
            {
                if (_audioTrackClip != null)
                {
                    // The position comes from the director, not the clip, so it includes any start
                    // delay set on the clip.
                    return (float)_playableDirector.time;
                }

                return 0f;
            }
        }
        /// <summary>
        /// Gets the total duration of the sound in seconds.
        /// </summary>
        public float Duration
        {
            get
            {
                if (_audioTrackClip != null)
                {
                    return (float)_playableDirector.duration;
                }

                return 0f;
            }
        }
        
        public LoopType LoopType;
        
        private GameObject _rootGameObject;
        private TimelineAsset _timelineAsset;
        private PlayableDirector _playableDirector;
        private AudioMixerHandler _audioMixerHandler;
        private TimelineClip _audioTrackClip;
        private AudioTrack _audioTrack;
        /// <summary>
        /// A new instance starts in StandBy, but SetupAudioTrack moves it to Playing before the
        /// director starts.
        /// </summary>
        private SoundState _soundState = SoundState.StandBy;
        private AudioSource _audioSource;
        private AudioMixerGroupHandler _currentAudioMixerGroupHandler;
        
        private Action<SoundPlayInstance> _onSoundPlayComplete;
        private Action<SoundPlayInstance> _onSoundStopped;
        private Action<SoundPlayInstance> _onSoundStarted;
        private Action<SoundPlayInstance> _onSoundFreedUp;

        private float _volume;

        /// <summary>
        /// Builds a GameObject with a director, an AudioSource and one audio track under the given
        /// root, then starts playing the config at once.
        /// </summary>
        internal SoundPlayInstance(SoundConfig soundConfig, AudioMixerHandler audioMixerHandler, GameObject rootDirectorObject)
        {
            this.SoundConfig = soundConfig;
            _audioMixerHandler = audioMixerHandler;

            // Create and parent the root GameObject under the soundPlayInstancesRootDirector transform
            _rootGameObject = new GameObject(soundConfig.name);
            _rootGameObject.transform.SetParent(rootDirectorObject.transform);

            _volume = soundConfig.Volume;
            
            // Create a new TimelineAsset
            _timelineAsset = ScriptableObject.CreateInstance<TimelineAsset>();

            // Add PlayableDirector component to the root GameObject
            _playableDirector = _rootGameObject.AddComponent<PlayableDirector>();

            // Add AudioSource component to the root GameObject
            _audioSource = _rootGameObject.AddComponent<AudioSource>();
            
            // Add the AudioTrack to the timeline
            _audioTrack = _timelineAsset.CreateTrack<AudioTrack>();
            _audioTrack.name = "Audio Track";
            
            // Bind the AudioTrack to the AudioSource
            _playableDirector.SetGenericBinding(_audioTrack, _audioSource);

            // Called last because it needs the track, the director binding and the starting volume
            // set above.
            SetupAudioTrack();
        }

        /// <summary>
        /// Reuses this instance's GameObject, director and track for another config, and starts it
        /// playing right away.
        /// </summary>
        public SoundPlayInstance PlayNewSoundConfig(SoundConfig soundConfig)
        {
            this.SoundConfig = soundConfig;
            _rootGameObject.name = soundConfig.name;
            SetupAudioTrack();
            return this;
        }

        /// <summary>
        /// Internal method to bind the AudioMixer to the AudioSource so we can control volume and other parameters through the AudioMixer.
        /// </summary>
        internal void BindAudioMixerChannel(AudioMixerGroupHandler audioMixerGroupHandler)
        {
            _audioSource.outputAudioMixerGroup = audioMixerGroupHandler.AudioMixerGroup;
            _currentAudioMixerGroupHandler = audioMixerGroupHandler;
            // Re-applies the volume so the AudioSource picks up the new group's volume multiplier.
            OnVolumeChanged();
        }

        private void SetupAudioTrack()
        {
            // Registering with the handler first binds a mixer group, which OnVolumeChanged needs
            // before Volume is set below.
            _audioMixerHandler.AddSoundPlayInstanceToGroup(this);
            
            // Create a clip in the AudioTrack asset
            _audioTrackClip = _audioTrack.CreateClip(SoundConfig.AudioClip);

            // Set the clip's asset to the audioAssetRef clip and various other settings
            Volume = SoundConfig.Volume;
            LoopType = SoundConfig.LoopType;
            // The pitch must be set before the fades and duration are computed, because they
            // divide by the timeScale.
            SetPitch();
            _audioTrackClip.start = SoundConfig.Delay;

            double audioTrackClipTimeScale = _audioTrackClip.timeScale;
            // Fades are given in real seconds and converted to clip time; with a 2 s fade at pitch
            // 2 the ease lasts 1 s.
            _audioTrackClip.easeInDuration = SoundConfig.FadeInSeconds > 0f ? SoundConfig.FadeInSeconds / audioTrackClipTimeScale : 0;
            _audioTrackClip.easeOutDuration = SoundConfig.FadeOutSeconds > 0f ? SoundConfig.FadeOutSeconds / audioTrackClipTimeScale : 0;

            // For example, a 4 s clip at pitch 0.5 gets a duration of 8 s, so the slowed sound is
            // not cut off.
            _audioTrackClip.duration = SoundConfig.AudioClip.length / audioTrackClipTimeScale;
            
            // Ensure only one set of delegates is assigned
            _playableDirector.stopped -= OnPlayableDirectorStopped;
            _playableDirector.stopped += OnPlayableDirectorStopped;

            _playableDirector.played -= OnPlayableDirectorPlayed;
            _playableDirector.played += OnPlayableDirectorPlayed;

            // Start playback
            _playableDirector.time = 0;
            // The state is set to Playing before Play, so OnPlayableDirectorPlayed sees Playing
            // and does not raise the started event from here.
            _soundState = SoundState.Playing;
            _playableDirector.Play(_timelineAsset);
        }

        private void OnPlayableDirectorStopped(PlayableDirector playableDirector)
        {
            // The state decides the meaning of a stop: Stopped means a user stop and Playing means
            // the sound ran to the end. Restarting and Paused are ignored.
            switch (_soundState)
            {
                case SoundState.Stopped:
                    OnSoundStopped();
                    break;
                case SoundState.Playing:
                    OnSoundComplete();
                    break;
            }
        }

        private void OnPlayableDirectorPlayed(PlayableDirector playableDirector)
        {
            if (_soundState == SoundState.StandBy)
            {
                OnSoundStarted();
            }
        }

        private void OnSoundComplete()
        {
            _soundState = SoundState.Complete;
            // The loop type is read before the callbacks run.
            var loopType = LoopType;
            _onSoundPlayComplete?.Invoke(this);
            switch (loopType)
            {
                case global::LoopType.NoLoop:
                    // Frees the instance for reuse, which drops every listener and SoundConfig.
                    ClearSoundData();
                    break;
                case global::LoopType.RandomPitch:
                    Restart(recalculatePitch: true);
                    break;
                case global::LoopType.SetPitch:
                    Restart(recalculatePitch: false);
                    break;
            }
        }
        
        private void OnSoundStopped()
        {
            _onSoundStopped?.Invoke(this);
            ClearSoundData();
        }

        private void OnSoundStarted()
        {
            _onSoundStarted?.Invoke(this);
        }
        
        private void SetPitch(float? pitch = null)
        {
            float pitchToUse;
            if (pitch is not null)
            {
                pitchToUse = pitch.Value;
            }
            else
            {
                // Adjust pitch if needed
                pitchToUse = SoundConfig.MinPitch != SoundConfig.MaxPitch
                    ? UnityEngine.Random.Range(SoundConfig.MinPitch, SoundConfig.MaxPitch)
                    : SoundConfig.MinPitch;
            }
            
            _audioTrackClip.timeScale = pitchToUse;
        }

        private void SetPitchAndTiming(float? pitch = null)
        {
            double oldTimeScale = _audioTrackClip.timeScale;
            SetPitch(pitch);
            double ratio = oldTimeScale / _audioTrackClip.timeScale;
            _audioTrackClip.duration *= ratio;
            _audioTrackClip.easeInDuration *= ratio;
            _audioTrackClip.easeOutDuration *= ratio;
        }

        /// <summary>
        /// Resumes playback of a paused sound.
        /// </summary>
        public void UnPause()
        {
            // The state is set before Play so that any stop event that follows counts as a
            // completion.
            _soundState = SoundState.Playing;
            _playableDirector.Play();
        }
        /// <summary>
        /// Pauses the sound playback, retaining the current playback position so that it can be resumed via <see cref="UnPause"/>.
        /// </summary>
        public void Pause()
        {
            _soundState = SoundState.Paused;
            _playableDirector.Pause();
        }
        /// <summary>
        /// Stops the sound completely, removing the SoundPlayInstance from the active sounds list so that it can be repurposed and freed up for other sounds.
        /// </summary>
        public void Stop()
        {
            // Stopped must be set before Stop, because the director's stopped callback uses it to
            // choose OnSoundStopped.
            _soundState = SoundState.Stopped;
            _playableDirector.Stop();
        }
        /// <summary>
        /// Restarts the currently playing sound from the beginning, and recalculates pitch if <paramref name="recalculatePitch"/> is true, otherwise will resume with the current pitch.
        /// </summary>
        public void Restart(bool recalculatePitch)
        {
            // Restarting makes the stopped callback do nothing, so a restart never clears data or
            // fires completion.
            _soundState = SoundState.Restarting;
            
            _playableDirector.Stop();
            _playableDirector.time = 0;

            if (recalculatePitch)
            {
                // The new pitch is applied to the clip, and easing and duration are rescaled to
                // match it.
                SetPitchAndTiming();
            }

            _soundState = SoundState.Playing;
            _playableDirector.Play();
        }

        internal void AddSoundFreedUpListener(Action<SoundPlayInstance> callback)
        {
            if (callback != null)
            {
                // Removing first means adding the same callback twice still registers it only
                // once.
                _onSoundFreedUp -= callback;
                _onSoundFreedUp += callback;
            }
        }

        /// <summary>
        /// Adds an event listener for when this particular sound completes, and removes it from the list of active sounds in your <see cref="AudioService"/> class. Allows you to set your own logic like handling extra stuff after a sound completes. If the sound instance has already completed, the callback will be invoked immediately.
        /// </summary>
        /// <param name="callback">When sound completes, removes sound instance from active sound list if play type is NoLoop, and invokes event to trigger your callback.</param>
        public SoundPlayInstance AddSoundCompleteListener(Action<SoundPlayInstance> callback)
        {
            if (callback != null)
            {
                _onSoundPlayComplete -= callback;
                _onSoundPlayComplete += callback;
                
                // If the sound has already completed, invoke the callback immediately
                if (_soundState == SoundState.Complete)
                {
                    callback.Invoke(this);
                }
            }

            return this;
        }
        
        /// <summary>
        /// Adds an event listener for when this particular sound is stopped, and removes it from the list of active sounds in your <see cref="AudioService"/> class. Allows you to set your own logic like handling extra stuff after a sound stops. If the sound instance has already stopped, the callback will be invoked immediately.
        /// </summary>
        public SoundPlayInstance AddSoundStoppedListener(Action<SoundPlayInstance> callback)
        {
            if (callback != null)
            {
                _onSoundStopped -= callback;
                _onSoundStopped += callback;
                
                // If the sound has already stopped, invoke the callback immediately
                if (_soundState == SoundState.Stopped)
                {
                    callback?.Invoke(this);
                }
            }

            return this;
        }
        
        /// <summary>
        /// Adds an event listener for when the sound starts playing (begins to produce sound). If the sound has already started, the callback will be invoked immediately.
        /// </summary>
        public SoundPlayInstance AddSoundStartedListener(Action<SoundPlayInstance> callback)
        {
            if (callback != null)
            {
                _onSoundStarted -= callback;
                _onSoundStarted += callback;
                
                // If the sound is already playing, invoke the callback immediately
                if (_soundState == SoundState.Playing)
                {
                    callback?.Invoke(this);
                }
            }

            return this;
        }

        private void ClearSoundData()
        {
            // This runs from the stopped callback; the clip is deleted so a reused track starts
            // out empty.
            _soundState = SoundState.StandBy;
            _audioTrack.DeleteClip(_audioTrackClip);
            _rootGameObject.name = "UnusedSoundObject";
            
            // Remove only the delegates this instance added
            _playableDirector.stopped -= OnPlayableDirectorStopped;
            _playableDirector.played -= OnPlayableDirectorPlayed;
            _onSoundPlayComplete = null;
            _onSoundStopped = null;
            _onSoundStarted = null;
            // The freed-up listeners run before SoundConfig is cleared and are then dropped, so
            // each owner is told once.
            _onSoundFreedUp?.Invoke(this);
            _onSoundFreedUp = null;
            SoundConfig = null;
        }

        internal void OnVolumeChanged()
        {
            // The effective volume is the instance volume times the group volume; 0.5 × 0.8 gives
            // 0.4. This needs a bound group handler.
            _audioSource.volume = Volume * _currentAudioMixerGroupHandler.Volume;
        }
        
        /// <summary>
        /// Passthrough function to get spectrum data from the attached AudioSource component on this sound play instance.
        /// </summary>
        /// <param name="samples">Float array with values, minimum size is 64.</param>
        /// <param name="channel">The channel to grab the data for.</param>
        /// <param name="window">The sampling window to use. Leave it at its default unless you know what you're doing.</param>
        public void GetSpectrumData(float[] samples, int channel = 0, FFTWindow window = FFTWindow.Rectangular)
        {
            _audioSource.GetSpectrumData(samples, channel, window);
        }
    }
}
