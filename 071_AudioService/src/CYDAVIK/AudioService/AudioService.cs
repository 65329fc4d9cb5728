using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.AddressableAssets;
using CYDAVIK.AudioService.Exceptions;

namespace CYDAVIK.AudioService
{
	/// <summary>
	/// Manages having multiple sounds, coming from a single or multiple sources, being played back at once. <see cref="AudioMixerGroupHandler"/>
	///
	/// The Audio Service is comprised of an AudioMixer and a collection of Sound Configs, each of these Sound Configs are <see cref="ScriptableObject">ScriptableObjects</see>
	/// that stores relevant information about each sound, with the Audio service being playback instances of each sound, on the defined <see cref="MixerGroupNames">Audio Mixer Groups</see>
	///
	/// Audio Service is also responsible for fading between AudioMixerSnapshot definitions within the custom audioMixer asset
	/// </summary>

	public class AudioService
	{
		/// <summary>
		/// Addressables key of the AudioMixer asset. Initialize throws if nothing loads under it.
		/// </summary>
		private const string _audioMixerKey = "AudioService_AudioMixer";

		private AudioMixerHandler _audioMixerHandler;
		private GameObject         _audioMixerRootObject;

		/// <summary>
		/// Each SoundConfig maps to its playing instances. Matching configs are reused, so repeated
		/// PlaySound calls with equal settings share one key, and that is what makes multi-play
		/// handling work.
		/// </summary>
		private Dictionary<SoundConfig, List<SoundPlayInstance>> _activeSounds;
		/// <summary>
		/// Pool of freed instances that are reused before any new one is created.
		/// </summary>
		private List<SoundPlayInstance>                          _unusedTimelineSounds;

		private bool _paused;
		public  bool Paused
		{
			get { return _paused; }
			set
			{
				if (_paused != value)
				{
					_paused = value;
					// Forwards to every channel. Each channel keeps its own pause flag, so this
					// forced pause stacks on top of it.
					_audioMixerHandler.OnSystemPaused(_paused);
				}
			}
		}

		private Action<SoundPlayInstance> _onSoundPlayed;

		public bool IsInitialized { get; private set; }
		private bool _stoppingAllSounds;

		/// <summary>
		/// Set everything up
		/// </summary>
		public async UniTask Initialize(Snapshots defaultSnapshot = Snapshots.Activity)
		{
			// Repeat calls do nothing once initialization has succeeded.
			if (!IsInitialized)
			{
				_audioMixerRootObject = new GameObject("AudioMixerRootObject");
				_audioMixerHandler = _audioMixerRootObject.AddComponent<AudioMixerHandler>();
				// Kept across scene loads so the sources and the mixer binding survive.
				UnityEngine.Object.DontDestroyOnLoad(_audioMixerRootObject);

				var audioMixer = await Addressables.LoadAssetAsync<AudioMixer>(_audioMixerKey);

				if (audioMixer != null)
				{
					// Fails with an exception if the handler already has a mixer.
					_audioMixerHandler.Initialize(audioMixer, defaultSnapshot);
					_activeSounds = new Dictionary<SoundConfig, List<SoundPlayInstance>>();
					_unusedTimelineSounds = new List<SoundPlayInstance>();
				}
				else
				{
					throw new AudioServiceMissingAddressableException(_audioMixerKey);
				}

				// Set only after a successful load. If the mixer is missing, the call throws and
				// IsInitialized stays false.
				IsInitialized = true;
			}
		}

		/// <summary>
		/// Manages calling the Set methods to get a new instance of this sound up and running
		/// </summary>
		/// <param name="audioClip">The audio clip to configure the sound with.</param>
		/// <param name="mixerGroup">The audio mixer group to output to</param>
		/// <param name="multiPlayHandlingType">How to handle multiple plays of a same sound</param>
		/// <param name="loopType">The loop configuration to use for this sound</param>
		/// <param name="delaySeconds">Delay before the first playback (delays are added to loops as well)</param>
		/// <param name="volume">the volume to play back at</param>
		/// <param name="minPitch">the minimum pitch the sound will be played at</param>
		/// <param name="maxPitch">the maximum pitch the sound will be played at</param>
		/// <param name="fadeInSeconds">The time we should take to smoothly increase from zero volume to the target playback volume once the sound starts being played</param>
		/// <param name="fadeOutSeconds">The time we should take to smoothly decrease from our target playback volume to zero volume at the end of our track</param>
		public SoundPlayInstance PlaySound(AudioClip audioClip, MixerGroupNames mixerGroup, MultiPlayHandlingType multiPlayHandlingType = MultiPlayHandlingType.Restart, LoopType loopType = LoopType.NoLoop, float delaySeconds = 0.0f, float volume = 1.0f, float minPitch = 1.0f, float maxPitch = 1.0f, float fadeInSeconds = 0, float fadeOutSeconds = 0)
		{
			SoundPlayInstance soundPlayInstance = null;
			if (audioClip != null)
			{
				// Creates a throwaway config; the clamped values are the ones compared below.
				var soundConfig = SoundConfig.Create(audioClip, mixerGroup, multiPlayHandlingType, loopType, delaySeconds, volume, minPitch, maxPitch, fadeInSeconds, fadeOutSeconds);

				// Swaps in an existing active config with equal settings, so this play counts as a
				// repeat of that sound and not as a new key.
				foreach (var config in _activeSounds.Keys)
				{
					if (config.DoesMatch(soundConfig))
					{
						soundConfig = config;
						break;
					}
				}
				soundPlayInstance = PlaySound(soundConfig);
			}
			else
			{
				Debug.LogWarning("AudioService cannot play sound. AudioClip is null.");
			}
			return soundPlayInstance;
		}

		/// <summary>
		/// Play a sound with the preselected sound configuration
		/// </summary>
		/// <param name="soundConfig">The sound configuration instance for the sound you wish to play</param>
		public SoundPlayInstance PlaySound(SoundConfig soundConfig)
		{
			SoundPlayInstance soundPlayInstance = null;

			// A repeat play of an active config goes through its multi-play rule. A first play
			// only opens an empty list.
			if (_activeSounds.ContainsKey(soundConfig))
			{
				soundPlayInstance = CheckMultiPlaySettings(soundConfig);
			}
			else
			{
				_activeSounds.Add(soundConfig, new List<SoundPlayInstance>());
			}

			// Still null when the config is new, when the list is empty, or when the rule is
			// PlayMultiple. In each case a new instance is produced.
			if (soundPlayInstance == null)
			{
				soundPlayInstance = GenerateNewSound(soundConfig);
			}

			return soundPlayInstance;
		}

		private SoundPlayInstance CheckMultiPlaySettings(SoundConfig soundConfig)
		{
			SoundPlayInstance soundPlayInstance = null;

			var playInstances = _activeSounds[soundConfig];

			if (playInstances.Count > 0)
			{
				// Only the oldest instance in the list is restarted or returned.
				var activeSoundPlayInstance = playInstances[0];
				if (soundConfig.MultiPlayHandlingType != MultiPlayHandlingType.PlayMultiple)
				{
					soundPlayInstance = activeSoundPlayInstance;

					// Any other handling type apart from PlayMultiple returns the running instance
					// as it is, without restarting it.
					if (soundConfig.MultiPlayHandlingType == MultiPlayHandlingType.Restart)
					{
						soundPlayInstance.Restart(true);
					}
				}
			}

			return soundPlayInstance;
		}

		private SoundPlayInstance GenerateNewSound(SoundConfig soundConfig)
		{
			SoundPlayInstance newSoundPlayInstance;
			int     freeAudioSourcesCount = _unusedTimelineSounds.Count;

			if (freeAudioSourcesCount > 0)
			{
				// Takes from the end of the pool so removal does not shift the list.
				newSoundPlayInstance = _unusedTimelineSounds[freeAudioSourcesCount - 1];
				_unusedTimelineSounds.RemoveAt(freeAudioSourcesCount - 1);
				newSoundPlayInstance.PlayNewSoundConfig(soundConfig);
			}
			else
			{
				newSoundPlayInstance = new SoundPlayInstance(soundConfig, _audioMixerHandler, _audioMixerRootObject);
			}

			_activeSounds[soundConfig].Add(newSoundPlayInstance);
			// Each play registers the listener again, whether the instance is new or pooled.
			newSoundPlayInstance.AddSoundFreedUpListener(FreeUpSoundInstance);
			_onSoundPlayed?.Invoke(newSoundPlayInstance);
			return newSoundPlayInstance;
		}

		private void FreeUpSoundInstance(SoundPlayInstance soundPlayInstance)
		{
			var soundConfig = soundPlayInstance.SoundConfig;

			if (_activeSounds.ContainsKey(soundConfig))
			{
				List<SoundPlayInstance> audioControllers = _activeSounds[soundConfig];

				if (audioControllers.Contains(soundPlayInstance))
				{
					audioControllers.Remove(soundPlayInstance);
				}

				// During StopAllSounds, emptied lists are kept so that removing a key does not
				// change _activeSounds while LoopThroughAllSounds is iterating it.
				if (!_stoppingAllSounds && audioControllers.Count == 0)
				{
					_activeSounds.Remove(soundConfig);
				}
			}

			_audioMixerHandler.RemoveSoundPlayInstanceFromGroup(soundPlayInstance);

			// Added to the pool even when its config was no longer tracked.
			_unusedTimelineSounds.Add(soundPlayInstance);
		}

		public void StopAllSounds()
		{
			_stoppingAllSounds = true;
			// The flag must stay set for the whole loop, because each Stop can call back into
			// FreeUpSoundInstance.
			LoopThroughAllSounds(sound => sound.Stop());
			_stoppingAllSounds = false;
		}

		/// <summary>
		/// Pause or unpause an Audio Mixer Channel
		/// </summary>
		/// <param name="audioMixerGroup">Name of the Audio Mixer Channel</param>
		/// <param name="pause">Whether we should be pausing or unpausing the Channel</param>
		public void PauseMixerChannel(MixerGroupNames audioMixerGroup, bool pause)
		{
			_audioMixerHandler.PauseChannel(audioMixerGroup, pause);
		}

		/// <summary>
		/// Stops all sounds currently playing on the Audio Mixer Channel
		/// </summary>
		/// <param name="audioMixerGroup"></param>
		public void StopMixerChannel(MixerGroupNames audioMixerGroup)
		{
			_audioMixerHandler.StopChannel(audioMixerGroup);
		}

		/// <summary>
		/// Sets the volume of a specific audio mixer chanel instantaneously to a new value
		/// </summary>
		/// <param name="audioMixerGroup">Which audio mixer channel we're changing the volume on</param>
		/// <param name="volume">The new volume, as a percentage between 0 and 1</param>
		public void SetMixerChannelVolume(MixerGroupNames audioMixerGroup, float volume)
		{
			_audioMixerHandler.SetMixerChannelVolume(audioMixerGroup, volume);
		}

		/// <summary>
		/// Smoothly adjusts the volume of an Audio Mixer Channel within a given period of time. Can start after a delay.
		/// </summary>
		/// <param name="audioMixerGroup">Which audio mixer channel we're changing the volume on</param>
		/// <param name="newVolume">The new volume, as a percentage between 0 and 1</param>
		/// <param name="fadeTime">Length of the fade process, in seconds</param>
		/// <param name="delayTime">How long we should wait before we commence the fade</param>
		public async UniTask FadeMixerGroupVolume(MixerGroupNames audioMixerGroup, float newVolume, float fadeTime, float delayTime = 0)
		{
			await _audioMixerHandler.FadeMixerGroupVolume(audioMixerGroup, newVolume, fadeTime, delayTime);
		}

		/// <summary>
		/// Returns the volume of an Audio Mixer Channel as a percentage
		/// </summary>
		/// <param name="audioMixerGroup">Name of the Audio Mixer Channel</param>
		public float GetMixerGroupVolume(MixerGroupNames audioMixerGroup)
		{
			return _audioMixerHandler.GetMixerGroupVolume(audioMixerGroup);
		}

		private void LoopThroughAllSounds(Action<SoundPlayInstance> callback)
		{
			foreach (var audioControllerLists in _activeSounds.Values)
			{
				// Walks backwards because a callback can remove the current instance from this
				// list.
				for (int i = audioControllerLists.Count - 1; i >= 0; i--)
				{
					callback.Invoke(audioControllerLists[i]);
				}
			}
		}

		public void AddOnSoundPlayedCallback(Action<SoundPlayInstance> soundPlayCallback)
		{
			if (soundPlayCallback != null)
			{
				// Removing before adding means a callback registered twice still fires once.
				_onSoundPlayed -= soundPlayCallback;
				_onSoundPlayed += soundPlayCallback;
			}
		}

		public void RemoveOnSoundPlayedCallback(Action<SoundPlayInstance> soundPlayCallback)
		{
			if (soundPlayCallback != null)
			{
				_onSoundPlayed -= soundPlayCallback;
			}
		}

		/// <summary>
		/// Begins a transition to the snapshot with the given name over the given time interval.
		/// </summary>
		/// <param name="snapshot">The Name of the snapshot as defined in our AudioMixer</param>
		/// <param name="transitionTimeSeconds">The time in seconds that the transition should take</param>
		public void TransitionToSnapshot(Snapshots snapshot, float transitionTimeSeconds = 0)
		{
			_audioMixerHandler.TransitionToSnapshot(snapshot, transitionTimeSeconds);
		}

		/// <summary>
		/// Assigns the AudioSource to the correct Mixer Group, which determines when the sound plays back.
		/// </summary>
		public void AssignAudioSourceToMixerGroup(AudioSource audioSource, MixerGroupNames mixerGroupName)
		{
			_audioMixerHandler.AssignAudioSourceToMixerGroup(audioSource, mixerGroupName);
		}
	}
}
