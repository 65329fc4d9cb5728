/*
 * Provides a timeline clip that plays one clip picked from a list. It reports its length as the
 * length of the longest non-null clip in that list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline {
	public class AudioSourceRandomClip : PlayableAsset, ITimelineClipAsset {
		
		[Tooltip("List of AudioClips to play.")]
		[SerializeField] private List<AudioClip> _audioClipList = new List<AudioClip>();

		public override Playable CreatePlayable( PlayableGraph graph, GameObject go ) {
			ScriptPlayable<AudioSourceRandomBehaviour> scriptPlayable = ScriptPlayable<AudioSourceRandomBehaviour>.Create( graph );
			// The behaviour receives a reference to this list, not a copy of it.
			scriptPlayable.GetBehaviour().AudioClipList = _audioClipList;
			return scriptPlayable;
		}
		
		public override double duration {
			get {
				return CalculateLength();
			}
		}
		
		public ClipCaps clipCaps { get; private set; }
		
		
		/// <summary>
		/// Example: clips of 2 s, null and 4 s give 4, because null entries are skipped. With no
		/// non-null clips the result is 0.
		/// </summary>
		private float CalculateLength() {
			float length = 0f;
			
			foreach( AudioClip playlist in _audioClipList ) {
				if( playlist == null )
					continue;

				if( playlist.length > length ) {
					length = playlist.length;
				}
			}

			if( length < 0f ) {
				length = 1.0f;
			}

			return length;
		}
	}

}
