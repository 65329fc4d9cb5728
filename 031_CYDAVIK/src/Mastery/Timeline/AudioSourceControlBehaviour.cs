/*
 * Performs one AudioSource operation (pause, play, stop or unpause) the first time the playable is
 * processed in play mode, optionally after assigning a new clip. It also writes the source volume
 * on every frame processed in play mode. When the playable is destroyed, it asks its clip asset to
 * restore any audio clip and duration that were swapped in at runtime.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline {
	[System.Serializable]
	public class AudioSourceControlBehaviour : PlayableBehaviour {

		public AudioSourceControlClip ClipAsset { get; set; }
		
		public PlaybackOperation DefinedPlaybackOperation { get; set; }
		public bool DoSetAudioClip { get; set; }
		public AudioClip AudioClip { get; set; }

		/// <summary>
		/// Serialized so the volume shows as a 0 to 1 slider through the clip asset's exposed
		/// behaviour template.
		/// </summary>
		[Range( 0, 1 )]
		[SerializeField] private float volume = 1.0f;
		public float Volume {
			get { return volume; }
			set { volume = value; }
		}
		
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

			if( !_hasPlayed && Application.isPlaying ) {
				Execute();

				_hasPlayed = true;
			}
			
			//Set the volume
			if ( Application.isPlaying ) {
				// Written on every processed frame, unlike the one-shot operation, so changes to
				// the volume take effect while the clip plays.
				_audioSource.volume = volume;
			}
		}
		
		public override void OnPlayableDestroy(Playable playable) {
			// ClipAsset must already be set by the clip asset's CreatePlayable. Restoring here
			// ends a runtime swap once this playable is torn down.
			if ( ClipAsset.OriginalAudioClipModified ) {
				ClipAsset.ResetClip ();
			}

			base.OnPlayableDestroy (playable);
		}
		
        
		private void Execute() {
			// The clip is assigned before the operation runs, so a Play starts the newly assigned
			// clip.
			if ( DoSetAudioClip ) {
				_audioSource.clip = AudioClip;
			}
			
            switch( DefinedPlaybackOperation ) { 
	            case PlaybackOperation.Pause:
		            _audioSource.Pause();
		            break;
	            
	            case PlaybackOperation.Play:
		            _audioSource.Play();
		            break;
	            
	            case PlaybackOperation.Stop:
		            _audioSource.Stop();
		            break;
	            
	            case PlaybackOperation.Unpause:
		            _audioSource.UnPause();
		            break;
            }
		}
		
		
		public enum PlaybackOperation {
			Pause,
			Play,
			Stop,
			Unpause
		}
	}

}
