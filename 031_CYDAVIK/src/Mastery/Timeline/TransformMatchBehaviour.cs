/*
 * Snaps the bound transform to MatchingTransform once, on the first frame processed in play mode
 * with a binding. For whichever flags are set, it copies world position, world rotation and local
 * scale.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline
{
    public class TransformMatchBehaviour : PlayableBehaviour
    {
        private bool _hasPlayed;
        
        public Transform TargetTransform   { get; set; }
        public Transform MatchingTransform { get; set; }

        public bool DoMatchPosition { get; set; }
        public bool DoMatchRotation { get; set; }
        public bool DoMatchScale    { get; set; }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (!Application.isPlaying)
            {
                return;
            }

            TargetTransform = playerData as Transform;

            // A missing binding logs a warning every frame and leaves _hasPlayed false, so the
            // match waits for a binding.
            if (TargetTransform == null)
            {
                Debug.LogWarningFormat("No Transform assigned!");
                return;
            }

            if (!_hasPlayed)
            {
                Match();
                _hasPlayed = true;
            }
        }

        private void Match()
        {
            if (DoMatchPosition)
            {
                TargetTransform.position = MatchingTransform.position;
            }

            if (DoMatchRotation)
            {
                TargetTransform.rotation = MatchingTransform.rotation;
            }

            if (DoMatchScale)
            {
                // Copying localScale matches the apparent size only when both transforms have
                // parents of equal scale.
                TargetTransform.localScale = MatchingTransform.localScale;
            }
        }
    }
}
