using System;
using System.Collections.Generic;
using System.Threading;
using CYDAVIK.Core.Mastery.Extensions.AsyncExtensions;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Audio;

namespace CYDAVIK.AudioService
{
	/// <summary>
	/// A sound may be played on different <see cref="AudioMixerHandler">Audio Mixer</see> channels. This is a instance component
	/// dedicated to managing each audio mixer channels state, volume and fading as well as playback of its sounds.
	///
	/// Can fade a sound from its current volume to another volume within a given period of time.
	/// </summary>
	internal class AudioMixerGroupHandler
	{
		/// <summary>
		/// Key used to name the exposed mixer parameter "&lt;MixerGroupName&gt;_Volume" that the
		/// Volume property reads and writes.
		/// </summary>
		public MixerGroupNames MixerGroupName { get; private set; }
		public AudioMixerGroup AudioMixerGroup { get; private set; }

		/// <summary>
		/// Linear volume (1 means 0 dB). The mixer itself stores decibels, and this property
		/// converts in both directions.
		/// </summary>
		public float Volume
		{
			get
			{
				float currentVolume = 0;
				// If the mixer has no parameter of this name, GetFloat leaves currentVolume at 0,
				// which reads back as a linear volume of 1.
				AudioMixerGroup.audioMixer.GetFloat($"{MixerGroupName}_Volume", out currentVolume);
				// Decibels to linear: -20 dB gives 0.1, 0 dB gives 1.
				return (float) Math.Pow(10, currentVolume/20);
			}
			private set
			{
				// Any value below 0.0001, including zero or negative, is raised to 0.0001 so Log10
				// stays finite. That floor is -80 dB.
				float clampedValue = Mathf.Clamp(value, 0.0001f, value);
				float dbValue = 20f*Mathf.Log10(clampedValue);
				AudioMixerGroup.audioMixer.SetFloat($"{MixerGroupName}_Volume", dbValue);
			}
		}

		public bool Paused
		{
			get { return _paused; }
			set
			{
				// Only a real change reaches the play instances, so setting the same value twice
				// issues no second Pause or UnPause.
				if (_paused != value)
				{
					_paused = value;
					UpdatePauseState();
				}
			}
		}

		private CancellationTokenSource _cancellationTokenSource;
		private bool                    _isFading;
		private List<SoundPlayInstance> _playInstances;
		private bool                    _paused;

		public void Stop()
		{
			// Walks backwards so the loop still works if Stop removes an instance from this list.
			for (var i = _playInstances.Count - 1; i >= 0; i--)
			{
				_playInstances[i].Stop();
			}
		}

		/// <summary>
		/// A system pause forces every instance to pause. Unpausing falls back to this channel's
		/// own Paused flag, so a channel paused on its own stays paused after the system resumes.
		/// </summary>
		public void OnPauseSystem(bool pause)
		{
			if (pause)
			{
				UpdatePauseState(pause);
			}
			else
			{
				UpdatePauseState();
			}
		}

		public AudioMixerGroupHandler(MixerGroupNames mixerGroupName, AudioMixerGroup audioMixerGroup)
		{
			MixerGroupName    = mixerGroupName;
			AudioMixerGroup = audioMixerGroup;
			_playInstances    = new List<SoundPlayInstance>();
		}

		public void AddSoundPlayInstance(SoundPlayInstance soundPlayInstance)
		{
			// Guards against adding the same instance twice, which would make it receive Pause,
			// UnPause and Stop twice.
			if (!_playInstances.Contains(soundPlayInstance))
			{
				_playInstances.Add(soundPlayInstance);
			}
		}

		public void RemoveSoundPlayInstance(SoundPlayInstance soundPlayInstance)
		{
			if (_playInstances.Contains(soundPlayInstance))
			{
				_playInstances.Remove(soundPlayInstance);
			}
		}

		private void UpdatePauseState(bool? overridePause = null)
		{
			bool pause = _paused;
			if (overridePause.HasValue)
			{
				pause = overridePause.Value;
			}

			for (var i = 0; i < _playInstances.Count; i++)
			{
				if (pause)
				{
					_playInstances[i].Pause();
				}
				else
				{
					_playInstances[i].UnPause();
				}
			}
		}

		public void SetVolume(float newVolume)
		{
			// Cancels any fade in progress, so an instant set is not overwritten by the next step
			// of that fade.
			CheckCancellationToken();

			Volume = newVolume;
		}

		/// <summary>
		/// Cancels any earlier fade, waits fadeDelay, then moves Volume linearly from its current
		/// value to newVolume over fadeTime seconds. Zero or negative times make the change
		/// immediate. A cancelled fade returns early and leaves Volume at its last step.
		/// </summary>
		public async UniTask FadeVolume(float newVolume, float fadeTime, float fadeDelay)
		{
			await CheckCancellationToken();
			_isFading = true;

			if (await FadeDelay(fadeDelay))
			{
				// Once the delay has finished, a negative fadeTime counts as zero and skips the
				// loop below.
				fadeTime = Mathf.Max(0f, fadeTime);

				if (fadeTime > 0)
				{
					float startingVolume = Volume,
					      currentTime    = 0f;

					while (currentTime < fadeTime)
					{
						if (await UpdateSound(startingVolume, newVolume, fadeTime, currentTime))
						{
							// Advances by the frame time after each awaited step, so a fade of 1 s
							// at 60 fps takes about 60 steps.
							currentTime += Time.deltaTime;
						}
						else
						{
							return;
						}
					}
				}
			}
			else
			{
				return;
			}


			// Sets the exact target in case the last lerp step stopped short of it.
			Volume    = newVolume;
			_isFading = false;
		}

		private async UniTask CheckCancellationToken()
		{
			// A fade is cancelled and its source replaced only while that fade is running.
			// Otherwise a fresh source is created and the old one is left alone.
			if (_cancellationTokenSource != null && _isFading)
			{
				_cancellationTokenSource.Cancel();
				await _cancellationTokenSource.Token.WaitUntilCanceled();
				_cancellationTokenSource.Dispose();
				_cancellationTokenSource = null;
				_cancellationTokenSource = new CancellationTokenSource();
			}
			else
			{
				_cancellationTokenSource = new CancellationTokenSource();
			}

			_isFading = false;
		}

		private async UniTask<bool> FadeDelay(float fadeDelay)
		{
			fadeDelay = Mathf.Max(0f, fadeDelay);

			if (fadeDelay > 0f)
			{
				try
				{
					// Cancelling the token throws here. That is the only way a delayed fade stops
					// before it begins.
					await fadeDelay.PausableDelay(_cancellationTokenSource.Token);
				}
				catch
				{
					Debug.LogWarningFormat("Cancelling old Fade on MixerGroup {0}", MixerGroupName);
					return false;
				}
			}

			return true;
		}

		private async UniTask<bool> UpdateSound(float startingVolume, float newVolume, float fadeTime, float currentTime)
		{
			// Writes the volume before the one-step wait, so the value at currentTime 0 is
			// startingVolume.
			Volume = Mathf.Lerp(startingVolume, newVolume, currentTime / fadeTime);
			try
			{
				await 0.0f.PausableDelay(_cancellationTokenSource.Token);
			}
			catch
			{
				Debug.LogWarningFormat("Cancelling old Fade on MixerGroup {0}", MixerGroupName);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Calculates what our next await delay should be, by taking into account the loop delay and the remaining
		/// fade time, choosing the shortest of the two.
		/// </summary>
		/// <param name="loopDelayAmount">The delay seconds of our loop</param>
		/// <param name="fadeTime">The total duration of our fade</param>
		/// <param name="currentTime">The current fade completion</param>
		/// <returns>Our next await delay seconds</returns>
		private float CalculateAwaitDelay(float loopDelayAmount, float fadeTime, float currentTime)
		{
			// The step never runs past the end of the fade: with fadeTime 1, currentTime 0.95 and
			// a loop delay of 0.1, the result is 0.05.
			float awaitDelaySeconds = Mathf.Min(fadeTime - currentTime, loopDelayAmount);

			//Zero wont work
			if (awaitDelaySeconds == 0.0f)
			{
				awaitDelaySeconds = 0.001f;
			}
			return awaitDelaySeconds;
		}
	}
}
