/*
 * Applies a list of Animator parameter values once per playable instance while a timeline runs in
 * play mode, using whatever Animator the track binds. The clip asset gives the behaviour its
 * parameter list when the graph is built. The first frame processed in play mode writes every
 * entry through a type switch and then latches, so later frames leave the Animator alone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline {
	[System.Serializable]
	public class AnimatorControlBehaviour : PlayableBehaviour {

		public List<AnimatorControlClip.AnimatorParameterData> ParameterData { get; set; }

		private Animator _animator;
		/// <summary>
		/// Latches after the first application, so triggers are not fired again on every frame the
		/// clip stays active.
		/// </summary>
		private bool _hasPlayed;
		
		
		public override void ProcessFrame( Playable playable, FrameData info, object playerData ) {
			_animator = playerData as Animator;

			if( _animator == null ) {
				Debug.LogWarningFormat( "No animator assigned!" );
				return;
			}

			if( !_hasPlayed && Application.isPlaying ) {
				//Iterate through parameters to set in the Animator
				foreach ( AnimatorControlClip.AnimatorParameterData parameterData in ParameterData) {
					SetParameter ( _animator, parameterData );
				}

				_hasPlayed = true;
			}
		}

		
		private void SetParameter( Animator animator, AnimatorControlClip.AnimatorParameterData data) {
			// Each entry writes only the value that matches its type, and a trigger uses the name
			// alone. A type outside these four cases writes nothing.
			switch ( data.ParameterType ) {
				case AnimatorControlClip.AnimatorParameterType.Bool:
					animator.SetBool( data.ParameterName, data.BoolValue );
					break;
				
				case AnimatorControlClip.AnimatorParameterType.Float:
					animator.SetFloat( data.ParameterName, data.FloatValue );
					break;
				
				case AnimatorControlClip.AnimatorParameterType.Int:
					animator.SetInteger( data.ParameterName, data.IntValue );
					break;
				
				case AnimatorControlClip.AnimatorParameterType.Trigger:
					animator.SetTrigger( data.ParameterName );
					break;
			}
		}
	}

}
