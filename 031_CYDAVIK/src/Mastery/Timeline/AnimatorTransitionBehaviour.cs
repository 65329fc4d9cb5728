/*
 * Starts a crossfade to a named Animator state the first time the playable is processed in play
 * mode. The method and duration come from values copied from its clip asset.
 */
using UnityEngine;
using UnityEngine.Playables;


namespace CYDAVIK.Mastery.Timeline {
	[System.Serializable]
	public class AnimatorTransitionBehaviour : PlayableBehaviour {
		
		public string StateName { get; set; }
		public float TransitionDuration { get; set; }
		public AnimatorTransitionClip.TransitionMethod TransitionMethod { get; set; }

		private Animator _animator;
		/// <summary>
		/// Set after the first transition, so the crossfade is not started again on each frame.
		/// </summary>
		private bool _hasPlayed;
		
		
		public override void ProcessFrame( Playable playable, FrameData info, object playerData ) {
			_animator = playerData as Animator;

			if( _animator == null ) {
				Debug.LogWarningFormat( "No Animator assigned!" );
				return;
			}

			if( !_hasPlayed && Application.isPlaying ) {
				Transition();

				_hasPlayed = true;
			}
		}


		/// <summary>
		/// Sets the transition type to play.
		/// See parameter definitions in AnimatorTransitionClip for more parameter info.
		/// </summary>
		private void Transition() {
			// CrossFade treats the duration as normalized time, while CrossFadeInFixedTime treats
			// it as seconds. Any other enum value does nothing.
			switch ( TransitionMethod ) {
				case AnimatorTransitionClip.TransitionMethod.CrossFade:
					_animator.CrossFade( StateName, TransitionDuration );
					break;
				
				case AnimatorTransitionClip.TransitionMethod.CrossFadeInFixedTime:
					_animator.CrossFadeInFixedTime( StateName, TransitionDuration );
					break;
			}
		}
	}

}
