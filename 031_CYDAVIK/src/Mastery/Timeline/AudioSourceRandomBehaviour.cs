using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline {
	public class AudioSourceRandomBehaviour : PlayableBehaviour {
		
		public List<AudioClip> AudioClipList { get; set; }

		
		private AudioSource _audioSource;
		private bool _hasPlayed;
		
		
		public override void ProcessFrame( Playable playable, FrameData info, object playerData ) {
			//Do not play timeline when in edit mode
			if (!Application.isPlaying) {
				return;
			}
			
			_audioSource = playerData as AudioSource;

			if( _audioSource == null ) {
				Debug.LogWarningFormat( "No AudioSource assigned!" );
				return;
			}

			if( !_hasPlayed ) {
				PlayRandomClip();
				
				_hasPlayed = true;
			}
		}


		/// <summary>
		/// Plays a random clip from the timeline map data provided.
		/// </summary>
		private void PlayRandomClip() {
			// The int overload excludes the upper bound, so any index is valid; an empty list
			// throws here.
			int index = Random.Range( 0, AudioClipList.Count );
			
			_audioSource.clip = AudioClipList[ index ];
			_audioSource.Play();
		}
	}

}
