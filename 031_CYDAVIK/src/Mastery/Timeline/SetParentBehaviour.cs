/*
 * Reparents the Child transform to Parent, or detaches it, once on the first frame processed in
 * play mode. The track binding is not read; both transforms are set by the clip.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline
{
    public class SetParentBehaviour : PlayableBehaviour
    {
        private bool _hasPlayed;
        
        public Transform Parent { get; set; }
        public Transform Child  { get; set; }

        public bool ZeroPosition { get; set; }
        public bool ZeroRotation { get; set; }
        public bool OneScale     { get; set; }
        public bool NoParent     { get; set; }
        

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (!Application.isPlaying) {
                return;
            }

            if (!_hasPlayed && Application.isPlaying)
            {
                DoParenting();
                _hasPlayed = true;
            }
        }

        private void DoParenting()
        {
            // Detaching returns early, so the position, rotation and scale resets below are
            // skipped.
            if (NoParent)
            {
                Child.SetParent(null);
                return;
            }

            // SetParent keeps the world pose by default, so the local values change unless the
            // resets below overwrite them.
            Child.SetParent(Parent);
            
            if (ZeroPosition)
            {
                Child.localPosition = Vector3.zero;
            }

            if (ZeroRotation)
            {
                Child.localEulerAngles = Vector3.zero;
            }

            if (OneScale)
            {
                Child.localScale = Vector3.one;
            }
        }
    }
}
