/*
 * Plays sounds from sound banks through output channels that each carry a bound audio mixer, and
 * tracks every started sound by key so it can later be paused, stopped, muted or have its volume
 * set, one at a time or by layer or channel. BindAudioMixer must run for a channel before any
 * sound configured for that channel is played, because every channel lookup uses the dictionary
 * indexer and throws KeyNotFoundException for an unbound channel. Play loads the bank through the
 * locator first, while PlayImmediately uses a bank that is already loaded. Both paths reach
 * OnSoundBankFound, which wraps the sound, hooks up cancellation and failure, and registers it.
 * Completion and failure callbacks then remove the sound from tracking.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio.Models;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Events;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using UnityEngine;
using UnityEngine.Audio;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Audio
{
    public class GameAudioService : IGameAudioService
    {
        /// <summary>
        /// One RuntimeAudioChannel per output channel, added only by BindAudioMixer.
        /// </summary>
        private readonly Dictionary<GameAudioOutputChannel, RuntimeAudioChannel> _runtimeChannels;
        /// <summary>
        /// Holds one entry per sound key. Playing a key again overwrites the entry, so the
        /// completion and failure handlers compare by reference before removing anything.
        /// </summary>
        private readonly Dictionary<string, RuntimeGameSound> _currentlyPlayingSounds;

        /// <summary>
        /// These fields are filled by container injection after construction, so they are still
        /// null inside the constructor.
        /// </summary>
        [Inject] private IGameAudioOutputService _audioOutputService;
        [Inject] private ILogService _logService;
        [Inject] private IGameSoundBankLocator _soundBankLocator;
        [Inject] private IReadingActivityService _activityService;

        public GameAudioService()
        {
            _runtimeChannels = new Dictionary<GameAudioOutputChannel, RuntimeAudioChannel>();
            _currentlyPlayingSounds = new Dictionary<string, RuntimeGameSound>();
        }

        /// <summary>
        /// A null mixer is logged, reported as critical, and leaves any existing binding in place.
        /// Rebinding discards the old RuntimeAudioChannel and its IsPaused flag. Sounds already
        /// playing keep the channel object that SetRuntimeAudioChannel gave them.
        /// </summary>
        public void BindAudioMixer(GameAudioOutputChannel outputChannel, AudioMixer audioMixer)
        {
            if (audioMixer == null)
            {
                string errorMessage = "A null audio-mixer cannot be bound to output-channel " + outputChannel;
                _logService.Fatal(errorMessage);
                _activityService.ReportError(ErrorSeverity.CRITICAL, errorMessage, "", null);
                return;
            }

            if (_runtimeChannels.ContainsKey(outputChannel))
            {
                _logService.Warn("Rebinding audio-mixer bound to output-channel " + outputChannel);
            }

            _runtimeChannels[outputChannel] = new RuntimeAudioChannel(outputChannel, audioMixer);
            _audioOutputService.OutputAudioMixerToChannel(audioMixer, outputChannel);
        }

        public IPromise Play(string soundKey)
        {
            // Search for the sound bank that contains the sound.
            string soundBankKey = _soundBankLocator.GetBankWithSound(soundKey);
            return Play(soundKey, soundBankKey);
        }

        /// <summary>
        /// The returned promise comes from the sound's CompletedPromise, so it settles when
        /// playback ends, not when it starts. A null bank turns into a failing GameSoundPromise
        /// inside OnSoundBankFound.
        /// </summary>
        public IPromise Play(string soundKey, string soundBankKey)
        {
            // Load the bank, play the sound, then resolve the promise.
            return _soundBankLocator
                .LoadBank(soundBankKey)
                .Catch(OnSoundBankGetException)
                .Chain(soundBank => OnSoundBankFound(soundBank, soundKey, soundBankKey).CompletedPromise);
        }

        public GameSoundPromise PlayImmediately(string soundKey)
        {
            // Search for the sound bank that contains the sound.
            string soundBankKey = _soundBankLocator.GetBankWithSound(soundKey);
            return PlayImmediately(soundKey, soundBankKey);
        }

        /// <summary>
        /// This path never loads anything. If GetLoadedBank yields null, the caller gets a promise
        /// carrying a "not found" exception and nothing is played or tracked.
        /// </summary>
        public GameSoundPromise PlayImmediately(string soundKey, string soundBankKey)
        {
            // Search for the sound locally.
            IGameSoundBank soundBank = _soundBankLocator.GetLoadedBank(soundBankKey);
            // Play the sound, then resolve the promise.
            return OnSoundBankFound(soundBank, soundKey, soundBankKey);
        }

        /// <summary>
        /// A missing bank or a missing sound produces a failed GameSoundPromise without touching
        /// any channel or tracking state. Otherwise the sound is wrapped, given its cancel and
        /// failure handlers, and then registered and started.
        /// </summary>
        private GameSoundPromise OnSoundBankFound(IGameSoundBank soundBank, string soundKey, string soundBankKey)
        {
            if (soundBank == null)
            {
                return new GameSoundPromise(
                    new Exception("GameAudioService: SoundBank with name: " + soundBankKey + " not found."),
                    _logService,
                    _activityService
                );
            }

            IGameSoundConfig gameSoundConfig;
            IGameSound gameSound = soundBank.GetSound(soundKey, out gameSoundConfig);
            if (gameSound == null)
            {
                return new GameSoundPromise(
                    new Exception("GameAudioService: Sound with key: " + soundKey + " not found in SoundBank."),
                    _logService,
                    _activityService
                );
            }

            RuntimeGameSound runtimeGameSound = CreateRuntimeGameSound(gameSound, gameSoundConfig);
            // Cancellation stops whatever is currently tracked under this key, then fails
            // Completed, which sends control into the Catch handler below.
            runtimeGameSound.Completed.CancelRequested += (_, __) => {
                Stop(soundKey);
                runtimeGameSound.Completed.Fail(new System.Exception("Audio was requested to be cancelled."));
            };
            // Any failure of Completed, cancellation included, drops the tracking entry, but only
            // if that entry is still this instance.
            runtimeGameSound.Completed.Catch(_ => OnSoundPlaybackFailed(runtimeGameSound));
            Play(runtimeGameSound);

            GameSoundPromise soundPromise = new GameSoundPromise(runtimeGameSound, _logService, _activityService);
            return soundPromise;
        }

        /// <summary>
        /// The channel lookup comes first, so an unbound channel throws before the sound is
        /// tracked. OnSoundBankFound ignores the returned chain; attaching it is what makes
        /// OnSoundPlaybackCompleted run.
        /// </summary>
        private IPromise Play(RuntimeGameSound runtimeGameSound)
        {
            RuntimeAudioChannel runtimeAudioChannel = _runtimeChannels[runtimeGameSound.Config.OutputChannel];

            // Play the sound from the correct channel.
            runtimeGameSound.SetRuntimeAudioChannel(runtimeAudioChannel);
            _currentlyPlayingSounds[runtimeGameSound.Key] = runtimeGameSound;

            // On a paused channel the sound is tracked but not started, so a later channel resume
            // still reaches it through PauseAllWhich.
            if (!runtimeAudioChannel.IsPaused)
            {
                runtimeGameSound.Play();
            }

            // When the sound completes, remove it from the currently playing dictionary.
            return runtimeGameSound.Completed.Chain(OnSoundPlaybackCompleted, runtimeGameSound);
        }

        /// <summary>
        /// Looks the sound up by key and changes only that sound. The channel's IsPaused flag is
        /// left alone.
        /// </summary>
        public void Pause(string soundKey, bool toPause)
        {
            RuntimeGameSound runtimeGameSound = GetPlayingSound(soundKey);
            if (runtimeGameSound.IsEmpty())
            {
                Debug.LogWarning("GameAudioService: Sound with key: " + soundKey +
                                   " is not currently playing, and so cannot be paused/unpaused.");
                return;
            }

            runtimeGameSound.Pause(toPause);
        }

        /// <summary>
        /// A null or empty layer does nothing. No state is kept per layer, so sounds started later
        /// in this layer play normally.
        /// </summary>
        public void PauseAllInLayer(string layer, bool toPause)
        {
            if (string.IsNullOrEmpty(layer))
            {
                return;
            }

            PauseAllWhich(runtimeGameSound => runtimeGameSound.Config.Layer == layer, toPause);
        }

        /// <summary>
        /// The channel flag changes only if at least one tracked sound matched. For example, after
        /// PauseAll with two sounds on channel A and none on B, A.IsPaused is true but B is
        /// unchanged, so a sound later played on B starts at once. With no match, an unbound
        /// channel is never looked up and does not throw.
        /// </summary>
        public void PauseAllInChannel(GameAudioOutputChannel outputChannel, bool toPause)
        {
            if (PauseAllWhich(runtimeGameSound => runtimeGameSound.Config.OutputChannel == outputChannel, toPause))
            {
                _runtimeChannels[outputChannel].IsPaused = toPause;
            }
        }

        /// <summary>
        /// Only bound channels are visited.
        /// </summary>
        public void PauseAll()
        {
            foreach (var runtimeChannel in _runtimeChannels)
            {
                PauseAllInChannel(runtimeChannel.Key, true);
            }
        }

        public void ResumeAll()
        {
            foreach (var runtimeChannel in _runtimeChannels)
            {
                PauseAllInChannel(runtimeChannel.Key, false);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unbound channel.
        /// </summary>
        public bool IsPaused(GameAudioOutputChannel outputChannel)
        {
            return _runtimeChannels[outputChannel].IsPaused;
        }

        /// <summary>
        /// Acts on a separately built list rather than the live dictionary. The bool tells
        /// channel-level callers whether to update their flag.
        /// </summary>
        private bool PauseAllWhich(Func<RuntimeGameSound, bool> predicate, bool toPause)
        {
            List<RuntimeGameSound> runtimeGameSoundsToPause = GetPlayingSoundsWhich(predicate);
            for (int i = 0; i < runtimeGameSoundsToPause.Count; i++)
            {
                runtimeGameSoundsToPause[i].Pause(toPause);
            }

            return runtimeGameSoundsToPause.Count > 0;
        }

        /// <summary>
        /// On success the entry is removed right away, without waiting for the completion callback.
        /// </summary>
        public void Stop(string soundKey, bool warnIfNotPlaying = true)
        {
            RuntimeGameSound runtimeGameSound = GetPlayingSound(soundKey);
            if (runtimeGameSound.IsEmpty())
            {
                if (warnIfNotPlaying)
                {
                    _logService.Warn("GameAudioService: Audio with key: " + soundKey +
                                       " is not currently playing, and so cannot be stopped.");
                }
                return;
            }

            runtimeGameSound.Stop();
            _currentlyPlayingSounds.Remove(runtimeGameSound.Key);
        }

        /// <summary>
        /// Entries are cleared after the loop, because removing from a Dictionary while enumerating
        /// it throws InvalidOperationException.
        /// </summary>
        public void StopAll()
        {
            foreach (var kvp in _currentlyPlayingSounds)
            {
                kvp.Value.Stop();
            }
            _currentlyPlayingSounds.Clear();
        }

        /// <summary>
        /// A null or empty layer does nothing.
        /// </summary>
        public void StopAllInLayer(string layer)
        {
            if (string.IsNullOrEmpty(layer))
            {
                return;
            }

            StopAllWhich(runtimeSound => runtimeSound.Config.Layer == layer);
        }

        /// <summary>
        /// Clears the channel's paused flag only when something matched, so new sounds on that
        /// channel start immediately afterwards.
        /// </summary>
        public void StopAllInChannel(GameAudioOutputChannel outputChannel)
        {
            if (StopAllWhich(runtimeSound => runtimeSound.Config.OutputChannel == outputChannel))
            {
                _runtimeChannels[outputChannel].IsPaused = false;
            }
        }

        /// <summary>
        /// Returns whether any tracked sound matched the predicate.
        /// </summary>
        private bool StopAllWhich(Func<RuntimeGameSound, bool> predicate)
        {
            List<RuntimeGameSound> runtimeGameSoundsToStop = GetPlayingSoundsWhich(predicate);
            for (int i = 0; i < runtimeGameSoundsToStop.Count; i++)
            {
                runtimeGameSoundsToStop[i].Stop();
            }

            return runtimeGameSoundsToStop.Count > 0;
        }

        /// <summary>
        /// Ignores a sound that is no longer the tracked instance. For example, if "ding" plays as
        /// A and then as B, A's completion finds B under that key and leaves it in place. Looping
        /// sounds stay tracked. The method always returns a resolved promise so the chain can
        /// settle.
        /// </summary>
        private IPromise OnSoundPlaybackCompleted(RuntimeGameSound runtimeGameSound)
        {
            RuntimeGameSound trackedSound;
            if (!_currentlyPlayingSounds.TryGetValue(runtimeGameSound.Key, out trackedSound) ||
                !ReferenceEquals(trackedSound, runtimeGameSound))
            {
                return Promise.Resolved();
            }

            if (!runtimeGameSound.IsLooping)
            {
                _currentlyPlayingSounds.Remove(runtimeGameSound.Key);
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// Uses the same identity guard as OnSoundPlaybackCompleted, so a failed older instance
        /// cannot remove a newer one.
        /// </summary>
        private void OnSoundPlaybackFailed(RuntimeGameSound runtimeGameSound)
        {
            RuntimeGameSound trackedSound;
            if (_currentlyPlayingSounds.TryGetValue(runtimeGameSound.Key, out trackedSound) &&
                ReferenceEquals(trackedSound, runtimeGameSound))
            {
                _currentlyPlayingSounds.Remove(runtimeGameSound.Key);
            }
        }

        /// <summary>
        /// Throws for an unbound channel. How the volume value is interpreted is left to
        /// RuntimeAudioChannel.
        /// </summary>
        public void SetVolumeForChannel(GameAudioOutputChannel outputChannel, float volume)
        {
            _runtimeChannels[outputChannel].SetNormalizedVolume(volume);
        }

        public void MuteAllInChannel(GameAudioOutputChannel outputChannel, bool toMute)
        {
            _runtimeChannels[outputChannel].Mute(toMute);
        }

        public bool IsMuted(GameAudioOutputChannel outputChannel)
        {
            return _runtimeChannels[outputChannel].IsMuted;
        }

        private static RuntimeGameSound CreateRuntimeGameSound(IGameSound sound, IGameSoundConfig config)
        {
            return new RuntimeGameSound(sound, config);
        }

        /// <summary>
        /// The exception is concatenated into the text, so its ToString output is both logged and
        /// reported.
        /// </summary>
        private void OnSoundBankGetException(Exception exception)
        {
            string errorMessage = "Failed to get SoundBank: " + exception;
            _logService.Fatal(errorMessage);
            _activityService.ReportError(ErrorSeverity.CRITICAL, errorMessage, "", null);
        }

        /// <summary>
        /// Returns an empty list when nothing matches, so callers can run their loop and the Count
        /// check without a null check.
        /// </summary>
        private List<RuntimeGameSound> GetPlayingSoundsWhich(Func<RuntimeGameSound, bool> predicate)
        {
            List<RuntimeGameSound> runtimeGameSounds = new List<RuntimeGameSound>();
            foreach (KeyValuePair<string, RuntimeGameSound> kvp in _currentlyPlayingSounds)
            {
                RuntimeGameSound runtimeGameSound = kvp.Value;
                if (predicate.Invoke(runtimeGameSound))
                {
                    runtimeGameSounds.Add(runtimeGameSound);
                }
            }

            return runtimeGameSounds;
        }

        /// <summary>
        /// Returns the RuntimeGameSound.Empty sentinel instead of null, which is why callers test
        /// IsEmpty.
        /// </summary>
        private RuntimeGameSound GetPlayingSoundWhich(Func<RuntimeGameSound, bool> predicate)
        {
            foreach (KeyValuePair<string, RuntimeGameSound> kvp in _currentlyPlayingSounds)
            {
                RuntimeGameSound runtimeSound = kvp.Value;
                if (predicate.Invoke(runtimeSound))
                {
                    return runtimeSound;
                }
            }

            return RuntimeGameSound.Empty;
        }

        /// <summary>
        /// This is a linear scan matching on each sound's own Key. Entries are stored under that
        /// same Key, so it agrees with a direct dictionary lookup.
        /// </summary>
        private RuntimeGameSound GetPlayingSound(string soundName)
        {
            return GetPlayingSoundWhich(sound => sound.Key == soundName);
        }

        /// <summary>
        /// Stops and untracks every sound, but leaves channel bindings and their flags as they are.
        /// </summary>
        public void Dispose()
        {
            StopAll();
        }
    }
}
