using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline {
	public class AudioSourceSequenceBehaviour : PlayableBehaviour {
		
		public List<AudioClip> AudioClipSequence { get; set; }
		public float ClipPadding { get; set; }
		public AudioSourceSequenceClip ClipAsset { get; set; }

		
		private AudioSource _audioSource;

		private float _switchTime;
		/// <summary>
		/// -1 marks the sequence as finished; it starts at 0 so the first clip plays on the first
		/// frame after time zero.
		/// </summary>
		private int _nextClipIndex;
		
		
		public override void ProcessFrame( Playable playable, FrameData info, object playerData ) {
			//Do not play timeline when in edit mode
			if (!Application.isPlaying) {
				return;
			}
			
			_audioSource = playerData as AudioSource;

			//Check it's set
			if( _audioSource == null ) {
				Debug.LogWarningFormat( "No AudioSource assigned!" );
				return;
			}

			//Is the elapsed time past when the next clip should play.
			if ( playable.GetTime() > _switchTime && _nextClipIndex != -1 ) {
				PlayClip( _nextClipIndex, ( float )playable.GetTime() );
			}
		}
		
		public override void OnPlayableDestroy(Playable playable) {
			if ( ClipAsset.OriginalAudioClipsModified ) {
				ClipAsset.ResetClip ();
			}

			base.OnPlayableDestroy (playable);
		}


		/// <summary>
		/// Plays the clip provided and works out the next if there is one.
		/// </summary>
		private void PlayClip( int index, float currentTime ) {
			//Set the static audio source to the clip
			AudioClip clip = AudioClipSequence[ index ];
			
			_audioSource.clip = clip;
			_audioSource.Play();
			
			//Check to see if it's the last before proceeding with the next set.
			if( index == AudioClipSequence.Count - 1 ) {
				_nextClipIndex = -1;
				return;
			}
			
			// With a 2 second clip started at 1.0 and 0.5 padding, the next clip starts after 3.5.
			_switchTime = currentTime + clip.length + ClipPadding;
			_nextClipIndex++;
		}
	}

}
