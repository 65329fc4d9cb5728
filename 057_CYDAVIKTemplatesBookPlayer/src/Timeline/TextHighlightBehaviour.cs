/*
 * Fades a list of highlight Images in and out across a Timeline clip, and sets them to zero alpha
 * when playback pauses. Each frame, ProcessFrame works out one opacity from the clip's local time
 * and applies it to every non-null Image in the list given by SetHighlights.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer.Timeline
{
    [Serializable]
    public class TextHighlightBehaviour : PlayableBehaviour
    {
        [SerializeField]
        private List<Image> _highlights = new List<Image>();
        /// <summary>
        /// Fade length in seconds at each end of the clip.
        /// </summary>
        private const float _fadeTime = .35f;

        /// <summary>
        /// Keeps a reference to the caller's list, so later changes to that list show up here.
        /// </summary>
        public void SetHighlights(List<Image> newHighlights)
        {
            _highlights = newHighlights;
        }
        #region PLAYABLE_METHODS
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            //Animate alpha on the highlight.
            var time = (float) playable.GetTime();
            var duration = (float) playable.GetDuration();
            float finalOpacity = 1;

            // For a 2 s clip: at 0.1 s the opacity is 0.1 / 0.35 ≈ 0.29; from 0.35 s to 1.65 s it
            // is 1; at 1.9 s it is (2 − 1.9) / 0.35 ≈ 0.29. A clip under 0.7 s switches to fading
            // out before it gets to 1.
            if (time < _fadeTime)
            {
                finalOpacity = time / _fadeTime;
            }
            else if (time > duration - _fadeTime)
            {
                finalOpacity = (duration - time) / _fadeTime;
            }

            foreach (var highlight in _highlights)
            {
                if (highlight == null)
                {
                    continue;
                }
                highlight.SetAlpha(finalOpacity);
            }
            
            base.ProcessFrame(playable, info, playerData);
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            // Only an actual pause clears the highlights; other pause calls leave the last alpha
            // set by ProcessFrame.
            if (info.effectivePlayState == PlayState.Paused)
            {
                //Clear the alpha on the highlight out.
                foreach (var highlight in _highlights)
                {
                    if (highlight == null)
                    {
                        continue;
                    }
                    highlight.SetAlpha(0);
                }
            }
            base.OnBehaviourPause(playable, info);
        }
        #endregion
    }
}
