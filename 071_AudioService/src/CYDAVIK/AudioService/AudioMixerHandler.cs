using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.AudioService.Exceptions;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

namespace CYDAVIK.AudioService
{
	/// <summary>
	/// Owns one AudioMixerGroupHandler for each MixerGroupNames value that the loaded mixer has a
	/// matching group for. Every channel operation is looked up by that enum.
	/// </summary>
	internal class AudioMixerHandler : MonoBehaviour
	{
		private AudioMixer                               _audioMixer;
		private Dictionary<MixerGroupNames, AudioMixerGroupHandler> _audioMixerGroups;

		internal void Initialize(AudioMixer audioMixer, Snapshots defaultSnapshot)
		{
			// The mixer can be set only once. A second call throws instead of rebuilding the group
			// handlers and dropping the instances bound to them.
			if (_audioMixer != null)
			{
				throw new AudioServiceReinitializationException();
			}

			_audioMixer = audioMixer;
			_audioMixerGroups = new Dictionary<MixerGroupNames, AudioMixerGroupHandler>();
			CreateAudioMixerGroupInstance();
			// Applies the default snapshot at once, with zero transition time, so the mixer starts
			// in a known state.
			TransitionToSnapshot(defaultSnapshot, 0);
		}

		private void CreateAudioMixerGroupInstance()
		{
			// Every enum value is tried. Values with no matching group in the mixer are logged and
			// skipped, so later lookups for them return null.
			MixerGroupNames[] mixerGroups = Enum.GetValues(typeof(MixerGroupNames)).Cast<MixerGroupNames>().ToArray();

			foreach (var mixerGroup in mixerGroups)
			{
				AudioMixerGroup audioMixerGroup = null;

				// FindMatchingGroups matches by path, so more than one group can match. Only the
				// first match is used.
				var audioMixerGroupArray = _audioMixer.FindMatchingGroups(mixerGroup.ToString());

				if (audioMixerGroupArray.Length > 0)
				{
					audioMixerGroup = audioMixerGroupArray[0];
				}

				if (audioMixerGroup != null)
				{
					_audioMixerGroups.Add(mixerGroup, new AudioMixerGroupHandler(mixerGroup, audioMixerGroup));
				}
				else
				{
					Debug.LogWarningFormat("No Mixer Group found for channel {0}. Please add one to your AudioMixer.", mixerGroup);
				}

			}
		}

		/// <summary>
		/// Returns null and logs when the name is unknown. Every caller must check for null.
		/// </summary>
		private AudioMixerGroupHandler GetAudioGroupInstance(MixerGroupNames audioGroupName)
		{
			AudioMixerGroupHandler group = null;
			if (_audioMixerGroups.ContainsKey(audioGroupName))
			{
				group = _audioMixerGroups[audioGroupName];
			}
			else
			{
				Debug.LogWarningFormat("Can't find an audio group with name <color=white>{0}</color>", audioGroupName);
			}

			return group;
		}

		/// <summary>
		/// Sets the volume of a specific audio mixer chanel instantaneously to a new value
		/// </summary>
		/// <param name="audioMixerGroup">Which audio mixer channel we're changing the volume on</param>
		/// <param name="volumePercent">The new volume, as a percentage between 0 and 1</param>
		internal void SetMixerChannelVolume(MixerGroupNames audioMixerGroup, float volumePercent)
		{
			var group = GetAudioGroupInstance(audioMixerGroup);
			if (group != null)
			{
				group.SetVolume(volumePercent);
				return;
			}

			Debug.LogWarningFormat("Could not find an Audio Mixer Channel with name {0}, the volume will stay the same", audioMixerGroup);
		}

		/// <summary>
		/// Smoothly adjusts the volume of an <see cref="AudioMixerGroupHandler"/>'s Audio Mixer channel within a given period of time. Can start after a delay.
		/// </summary>
		/// <param name="audioMixerGroup">Which audio mixer channel we're changing the volume on</param>
		/// <param name="newVolume">The new volume, as a percentage between 0 and 1</param>
		/// <param name="fadeTime">Length of the fade process, in seconds</param>
		/// <param name="fadeDelay">How long we should wait before we commence the fade</param>
		internal async UniTask FadeMixerGroupVolume(MixerGroupNames audioMixerGroup, float newVolume, float fadeTime, float fadeDelay)
		{
			var group = GetAudioGroupInstance(audioMixerGroup);
			if (group != null)
			{
				await group.FadeVolume(newVolume, fadeTime, fadeDelay);
				return;
			}

			Debug.LogWarningFormat("Could not find an Audio Mixer Channel with name {0}, the volume will stay the same", audioMixerGroup);
		}

		/// <summary>
		/// Returns the volume of an Audio Mixer Channel as a percentage
		/// </summary>
		/// <param name="audioMixerGroup">Name of the Audio Mixer Channel</param>
		/// <returns>The Audio Mixer Channel value - returns 0 when not found</returns>
		internal float GetMixerGroupVolume(MixerGroupNames audioMixerGroup)
		{
			// Stays 0 when the channel is missing, so a missing channel reads as silent, not as an
			// error.
			float currentVolumePercent = 0;
			var group = GetAudioGroupInstance(audioMixerGroup);
			if (group != null)
			{
				currentVolumePercent = group.Volume;
				return currentVolumePercent;
			}

			Debug.LogWarningFormat("Could not find an Audio Mixer Channel with name {0}, so there's no volume for it", audioMixerGroup);
			return currentVolumePercent;
		}

		/// <summary>
		/// Pause or unpause an Audio Mixer Channel
		/// </summary>
		/// <param name="audioMixerGroup">Name of the Audio Mixer Channel</param>
		/// <param name="pause">Whether we should be pausing or unpausing the Channel</param>
		internal void PauseChannel(MixerGroupNames audioMixerGroup, bool pause)
		{
			var group = GetAudioGroupInstance(audioMixerGroup);
			if (group != null)
			{
				group.Paused = pause;
			}
		}

		/// <summary>
		/// Stops all sounds currently playing on the Audio Mixer Channel
		/// </summary>
		/// <param name="audioMixerGroup"></param>
		internal void StopChannel(MixerGroupNames audioMixerGroup)
		{
			var group =  GetAudioGroupInstance(audioMixerGroup);
			if (group != null)
			{
				group.Stop();
			}
		}

		internal void OnSystemPaused(bool paused)
		{
			// Every registered channel is told, including channels that are paused on their own.
			foreach (var group in _audioMixerGroups.Values)
			{
				group.OnPauseSystem(paused);
			}
		}

		internal void AddSoundPlayInstanceToGroup(SoundPlayInstance soundPlayInstance)
		{
			// Uses the channel named in the instance's SoundConfig. Removal looks it up the same
			// way, so changing that channel between add and remove would leave the instance
			// registered.
			var group = GetAudioGroupInstance(soundPlayInstance.SoundConfig.AudioMixerGroup);
			if (group != null)
			{
				// Binds the instance before adding it to the channel's list.
				soundPlayInstance.BindAudioMixerChannel(group);
				group.AddSoundPlayInstance(soundPlayInstance);
				return;
			}

			Debug.LogWarningFormat("Unable to bind sound instance with config <color=lime>{0}</color> to the audio group <color=white>{1}</color. The Audio group couldn't be found", soundPlayInstance.SoundConfig.name, soundPlayInstance.SoundConfig.AudioMixerGroup);
		}

		internal void RemoveSoundPlayInstanceFromGroup(SoundPlayInstance soundPlayInstance)
		{
			var group = GetAudioGroupInstance(soundPlayInstance.SoundConfig.AudioMixerGroup);
			if (group != null)
			{
				group.RemoveSoundPlayInstance(soundPlayInstance);
			}
		}

		internal void TransitionToSnapshot(Snapshots snapshot, float transitionTimeSeconds)
		{
			// Snapshots are found by their enum name, so each enum value must match a snapshot
			// name in the mixer.
			var audioSnapshot = _audioMixer.FindSnapshot(snapshot.ToString());
			if (audioSnapshot != null)
			{
				audioSnapshot.TransitionTo(transitionTimeSeconds);
			}
			else
			{
				Debug.LogError($"AudioMixer is missing snapshot {snapshot}.");
			}
		}

		internal void AssignAudioSourceToMixerGroup(AudioSource audioSource, MixerGroupNames mixerGroupName)
		{
			AudioMixerGroupHandler group = GetAudioGroupInstance(mixerGroupName);
			if (group != null)
			{
				audioSource.outputAudioMixerGroup = group.AudioMixerGroup;
			}
			else
			{
				Debug.LogErrorFormat("Can't assign AudioSource to Mixer Group {0}, because it doesn't exist.", mixerGroupName);
			}
		}
	}
}
