using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
	/// <summary>
	/// Represents a block of time on a track that defines time on a timeline.
	/// </summary>
	[Serializable]
	public class AudioSourceControlClip : PlayableAsset, ITimelineClipAsset
	{
		//Inspector Members
		[Space]
		[SerializeField]
		private AudioSourceControlBehaviour.PlaybackOperation _playbackOperation = AudioSourceControlBehaviour.PlaybackOperation.Play;
		/// <summary>
		/// When this is on, the timeline clip takes its length from the assigned audio.
		/// </summary>
		[Space] 
		[SerializeField] 
		private bool _doSetAudioClip;
		[SerializeField]
		private AudioClip _audioClip;
		[Space]
		public AudioSourceControlBehaviour behaviour;
		private AudioClip _originalAudioClip;
		private double _originalTimelineClipDuration;
		/// <summary>
		/// The first assignment since the last reset records the original audio and duration before
		/// replacing the clip. TriggeringClip must be assigned before the setter is used.
		/// </summary>
		public AudioClip AudioClip
		{
			get => _audioClip;
			set
			{
				if (!OriginalAudioClipModified)
				{
					_originalTimelineClipDuration = TriggeringClip.duration;
					SaveOriginalClip();
				}
				_audioClip = value;
			}
		}

		/// <inheritdoc/>
		public ClipCaps clipCaps { get; private set; }
		public override double duration
		{
			get
			{
				// Length follows the audio only when replacement is on and a clip is assigned.
				// Otherwise the base default applies.
				if (_doSetAudioClip && _audioClip != null)
				{
					return _audioClip.length;
				}
				else return base.duration;
			}
		}
		public bool OriginalAudioClipModified { get; set; }
		public TimelineClip TriggeringClip { get; set; }

		/// <inheritdoc/>
		public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
		{
			// Create copies the serialized template behaviour, and the fields below are set on
			// that copy.
			var playable = ScriptPlayable<AudioSourceControlBehaviour>.Create(graph, behaviour);
			var clone = playable.GetBehaviour();
			
			clone.DefinedPlaybackOperation = _playbackOperation;
			clone.DoSetAudioClip = _doSetAudioClip;
			clone.AudioClip = _audioClip;
			clone.ClipAsset = this;
			
			return playable;
		}

		public void ResetClip()
		{
			// Puts back the audio and timeline length saved by the setter, then clears the
			// modified flag.
			_audioClip = _originalAudioClip;
			TriggeringClip.duration = _originalTimelineClipDuration;
			OriginalAudioClipModified = false;
		}

		private void SaveOriginalClip()
		{
			OriginalAudioClipModified = true;
			_originalAudioClip = _audioClip;
		}
	}
}
