/*
 * Provides a timeline clip that plays its list of audio clips one after another, with a fixed
 * silence between them, and reports that total as its duration. The list can be replaced at
 * runtime through AudioClipSequence. The first replacement since a reset saves the current clips
 * and the timeline clip's duration, and the behaviour calls ResetClip on destroy to put both back.
 * TriggeringClip must be set before any replacement or reset, because both read or write its
 * duration.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline {
	public class AudioSourceSequenceClip : PlayableAsset, ITimelineClipAsset {
		
		[Tooltip("List of AudioClips to play.")]
		[SerializeField] private List<AudioClip> _audioClipSequence = new List<AudioClip>();
		
		[Tooltip("Silence between audio clips.")]
		[SerializeField] private float _clipPadding = 0.5f;

		/// <summary>
		/// Filled by copying entries one by one, so it keeps the saved clips even after the setter
		/// swaps in another list.
		/// </summary>
		private List<AudioClip> _originalAudioClipSequence = new List<AudioClip>();

		private double _originalClipDuration;
		
		public TimelineClip TriggeringClip { get; set; }

		public List<AudioClip> AudioClipSequence {
			get { return _audioClipSequence; }
			set {
				// The duration and the clips are saved only on the first change since a reset.
				if( !OriginalAudioClipsModified ) {
					_originalClipDuration = TriggeringClip.duration;
					SaveOriginalClips();
					OriginalAudioClipsModified = true;
				}
				_audioClipSequence = value;
			}
		}
		
		public bool OriginalAudioClipsModified { get; set; }

		public override Playable CreatePlayable( PlayableGraph graph, GameObject go ) {
			// An empty sequence only logs an error, and the playable is still built.
			if ( _audioClipSequence.Count == 0 ) {
				Debug.LogErrorFormat( this, "No audio clips specified on AudioSourceSequenceClip." );
			}
			
			ScriptPlayable<AudioSourceSequenceBehaviour> scriptPlayable = ScriptPlayable<AudioSourceSequenceBehaviour>.Create( graph );
			
			AudioSourceSequenceBehaviour behaviour = scriptPlayable.GetBehaviour();
			// Passes the list object itself, so the behaviour plays whatever entries that list
			// holds.
			behaviour.AudioClipSequence = _audioClipSequence;
			behaviour.ClipPadding = _clipPadding;
			
            behaviour.ClipAsset = this;
			return scriptPlayable;
		}
		
		public override double duration {
			get {
				return CalculateLength();
			}
		}
		
		public ClipCaps clipCaps { get; private set; }
        
		
		/// <summary>
		/// Refills the current list object with the saved entries and restores the saved duration.
		/// It then clears the flag so the next replacement saves afresh.
		/// </summary>
		public void ResetClip() {
			AudioClipSequence.Clear ();

			foreach( AudioClip clip in _originalAudioClipSequence ) {
				AudioClipSequence.Add( clip );
			}
			
			//Reset clip duration
			TriggeringClip.duration = _originalClipDuration;
			
			OriginalAudioClipsModified = false;
		}
		
		/// <summary>
		/// Adds each non-null clip's length plus the padding, then subtracts the padding after the
		/// last clip. Example: clips of 2 s and 3 s with 0.5 s padding give 2.5 + 3.5 - 0.5 = 5.5.
		/// </summary>
		private float CalculateLength() {
			float length = 0f;
			
			foreach( AudioClip playlist in _audioClipSequence ) {
				if( playlist != null ) {
					length += playlist.length + _clipPadding;
				}
			}

			length -= _clipPadding;

			return length;
		}
		
		
		private void SaveOriginalClips() {
			_originalAudioClipSequence.Clear();

			foreach( AudioClip clip in _audioClipSequence ) {
				_originalAudioClipSequence.Add( clip );
			}
		}
	}

}
