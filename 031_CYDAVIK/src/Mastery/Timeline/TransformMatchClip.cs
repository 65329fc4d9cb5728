/*
 * Clip asset that resolves the matching transform through its setup reference and copies the match
 * flags into a new TransformMatchBehaviour.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline
{
    public class TransformMatchClip : TimelineClipBase
    {
        [Tooltip("Target transform that track transform will be matched to.")]
        [SerializeField]
        private TimelineSetupReference_Transform _matchingTransform;
        
        /// <summary>
        /// By default only position is matched; rotation and scale must be turned on.
        /// </summary>
        [SerializeField]private bool _matchPosition = true;

        [SerializeField]private bool _matchRotation;

        [SerializeField]
        private bool _matchScale;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<TransformMatchBehaviour>.Create(graph, 0);
            var match = playable.GetBehaviour();

            // The reference is resolved when the playable is created, so the behaviour holds that
            // Transform for the whole clip.
            match.MatchingTransform = _matchingTransform.Transform(false);
            match.DoMatchPosition = _matchPosition;
            match.DoMatchRotation = _matchRotation;
            match.DoMatchScale = _matchScale;

            return playable;
        }
    }
}
