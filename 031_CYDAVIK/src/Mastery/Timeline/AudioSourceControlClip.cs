using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline {
	[System.Serializable]
	public class AudioSourceControlClip : PlayableAsset, ITimelineClipAsset {
		
		//Gets the intended playback operation from the clip - but the behaviour also holds this value
		[SerializeField] private AudioSourceControlBehaviour.PlaybackOperation _playbackOperation = AudioSourceControlBehaviour.PlaybackOperation.Play;

		[Space]
		[SerializeField] private bool _doSetAudioClip;
		[SerializeField] private AudioClip _audioClip;
		
		/*
		 * Since we're using a template for the behavior, we want to surface that behavior to the editor.
		 * This is how we can do that.
		 */
		[Space]
		public AudioSourceControlBehaviour behaviour;

		/// <summary>
		/// TriggeringClip must be set before this setter runs, since it reads the timeline clip's
		/// duration.
		/// </summary>
		public AudioClip AudioClip {
			get { return _audioClip; }
			set {
				// Only the first assignment since the last reset saves the current clip and duration
				// as the original, so later swaps keep the same restore target.
				if ( !OriginalAudioClipModified ) {
					_originalTimelineClipDuration = TriggeringClip.duration;
					SaveOriginalClip();
				}
				_audioClip = value;
			}
		}
		
		private AudioClip _originalAudioClip;
		private double _originalTimelineClipDuration;
		
		public ClipCaps clipCaps { get; private set; }
		
		
		public override double duration {
			get {
				// With a clip set, the timeline length follows the clip; for example a 3.2 second
				// clip gives a 3.2 second duration.
				if ( _doSetAudioClip && _audioClip != null ) {
					return _audioClip.length;
				}
				
				return base.duration;
			}
		}
		
		public bool OriginalAudioClipModified { get; set; }
		public TimelineClip TriggeringClip { get; set; }

		
		public override Playable CreatePlayable( PlayableGraph graph, GameObject go ) {	
			//Instantiate a new playable script utilising the control behaviour.
			ScriptPlayable<AudioSourceControlBehaviour> scriptPlayable = ScriptPlayable<AudioSourceControlBehaviour>.Create( graph, behaviour );
			AudioSourceControlBehaviour controlBehaviour = scriptPlayable.GetBehaviour();
			controlBehaviour.DefinedPlaybackOperation = _playbackOperation;
			
			//Apply the values to our behaviour directly, bypassing the current template
			controlBehaviour.DoSetAudioClip = _doSetAudioClip;
			controlBehaviour.AudioClip = _audioClip;
			
            controlBehaviour.ClipAsset = this;
			
			return scriptPlayable;
		}

		/// <summary>
		/// Puts back the saved clip and timeline duration and clears the modified flag.
		/// </summary>
		public void ResetClip() {
			_audioClip = _originalAudioClip;
			TriggeringClip.duration = _originalTimelineClipDuration;

			OriginalAudioClipModified = false;
		}
		
		private void SaveOriginalClip() {
			OriginalAudioClipModified = true;
			_originalAudioClip = _audioClip;
		}
	}

}
