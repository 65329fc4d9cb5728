/*
 * Holds the inspector-edited list of Animator parameter settings for a timeline clip and builds
 * the behaviour that applies them. Each entry stores a name, a type and one value slot per type,
 * and only the slot matching the type is ever read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline {
	[System.Serializable]
	public class AnimatorControlClip : PlayableAsset, ITimelineClipAsset {
		[SerializeField] private List<AnimatorParameterData> _parameterList = new List<AnimatorParameterData>();

		public override Playable CreatePlayable( PlayableGraph graph, GameObject go ) {
			ScriptPlayable<AnimatorControlBehaviour> scriptPlayable = ScriptPlayable<AnimatorControlBehaviour>.Create( graph );
			// The behaviour receives a reference to this same list object, not a copy of it.
			scriptPlayable.GetBehaviour().ParameterData = _parameterList;
            
			return scriptPlayable;
		}
		public ClipCaps clipCaps { get; private set; }
		
		
		[System.Serializable]
		public class AnimatorParameterData {
			
			[SerializeField] private string _parameterName;
			[SerializeField] private AnimatorParameterType parameterType;

			[Space]
			[SerializeField] private bool _boolValue;
			[SerializeField] private float _floatValue;
			[SerializeField] private int _intValue;
			
			
			public AnimatorParameterType ParameterType { get { return parameterType; } }
			public string ParameterName {
				get { return _parameterName; }
			}
			
			public bool BoolValue {
				get { return _boolValue; }
			}
			
			public float FloatValue {
				get { return _floatValue; }
			}
			
			public int IntValue {
				get { return _intValue; }
			}
		}
		
		/// <summary>
		/// Selects which Animator setter the behaviour calls and which value field of the entry it
		/// reads.
		/// </summary>
		public enum AnimatorParameterType {
			Bool,
			Float,
			Int,
			Trigger
		}
	}

}
