/*
 * Stores a target state name, a transition length and a crossfade method for a timeline clip, and
 * copies them into a new transition behaviour whenever the graph is built.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline {
	[System.Serializable]
	public class AnimatorTransitionClip : PlayableAsset, ITimelineClipAsset {
		
		[SerializeField] private string _stateName;
		/// <summary>
		/// Defaults to 0.5, which means seconds under the default fixed-time method and normalized
		/// time under CrossFade.
		/// </summary>
		[SerializeField] private float _transitionDuration = 0.5f;
		[SerializeField] private TransitionMethod _transitionMethod = TransitionMethod.CrossFadeInFixedTime;

		
		public override Playable CreatePlayable( PlayableGraph graph, GameObject go ) {
			ScriptPlayable<AnimatorTransitionBehaviour> scriptPlayable = ScriptPlayable<AnimatorTransitionBehaviour>.Create( graph );
			
			// The values are copied at creation, so later edits to the asset reach playback only
			// when the graph is created again.
			AnimatorTransitionBehaviour behaviour = scriptPlayable.GetBehaviour();
			behaviour.StateName = _stateName;
			behaviour.TransitionDuration = _transitionDuration;
			behaviour.TransitionMethod = _transitionMethod;
			
			return scriptPlayable;
		}
		public ClipCaps clipCaps { get; private set; }
		
		public enum TransitionMethod {
			CrossFade,
			CrossFadeInFixedTime
		}
	}

}
