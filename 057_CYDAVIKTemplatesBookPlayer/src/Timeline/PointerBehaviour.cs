/*
 * Drives a floating pointer from a Timeline clip. Each frame it passes the clip's local time and
 * duration to the pointer's ManualUpdate. On a real pause it sets the alpha of the first Image
 * found under the pointer to zero. Until SetPointer supplies a pointer, frames do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer.Timeline
{
    //This behaviour playable handles the movement of the floating pointer.
    [Serializable]
    public class PointerBehaviour : PlayableBehaviour
    {
        [SerializeField]
        private FloatingPointer _pointer;

        /// <summary>
        /// A null argument is ignored and the earlier pointer kept. A non-null one also has its
        /// scale reset to one.
        /// </summary>
        public void SetPointer(RectTransform pointer)
        {
            if (pointer != null)
            {
                pointer.localScale = Vector3.one;
                _pointer = pointer.GetComponent<FloatingPointer>();
            }
        }
        
        #region PLAYABLE_METHODS
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (_pointer)
            {
                var time = (float) playable.GetTime();
                var duration = (float) playable.GetDuration();
                _pointer.ManualUpdate(time, duration);    
            }

            base.ProcessFrame(playable, info, playerData);
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            // effectivePlayState separates a true pause from other pause notifications. The Unity
            // object check also skips a pointer that has been destroyed.
            if (info.effectivePlayState == PlayState.Paused && _pointer)
            {
                //Clear the alpha on the pointer out.
                var image = _pointer.GetComponentInChildren<Image>();
                if (image == null)
                {
                    return;
                }
                image.SetAlpha(0);
            }
            
        }
        #endregion
    }
}
