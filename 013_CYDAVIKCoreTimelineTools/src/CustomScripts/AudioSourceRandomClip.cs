/*
 * Timeline clip asset holding a list of candidate AudioClips. It hands the list to an
 * AudioSourceRandomBehaviour and reports the length of the longest clip as its duration, so the
 * clip covers whichever candidate is picked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    public class AudioSourceRandomClip : PlayableAsset, ITimelineClipAsset
    {
        [Tooltip("List of AudioClips to play.")]
        [SerializeField]
        private List<AudioClip> _audioClipList = new List<AudioClip>();

        /// <inheritdoc/>
        public ClipCaps clipCaps { get; private set; }
        public override double duration
        {
            get => CalculateLength();
        }

        /// <inheritdoc/>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<AudioSourceRandomBehaviour>.Create(graph);
            var behaviour = playable.GetBehaviour();
            behaviour.AudioClipList = _audioClipList;
            return playable;
        }

        private float CalculateLength()
        {
            var maxLength = 0f;
            foreach (var ac in _audioClipList)
            {
                if(ac == null)continue;
                if (ac.length > maxLength) maxLength = ac.length;
            }
            // Null entries are skipped; if the list is empty or holds only nulls, the length stays
            // 0 and falls back to 1 second. For example, clips of 2.5 and 4 seconds give 4.
            if (maxLength <= 0) maxLength = 1f;
            return maxLength;
        }
    }
}
