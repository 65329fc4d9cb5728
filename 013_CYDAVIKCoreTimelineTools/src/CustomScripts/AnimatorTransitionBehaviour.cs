/*
 * Starts a cross-fade on the track's bound Animator to a named state, once, on the first frame the
 * clip is processed in play mode. The clip asset sets StateName, TransitionDuration and
 * TransitionMethod when it creates the playable. ProcessFrame resolves the Animator from
 * playerData on every frame and warns and returns when none is bound. A one-shot flag keeps
 * Transition from running a second time.
 */
using System;
using UnityEngine.Playables;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    [Serializable]
    public class AnimatorTransitionBehaviour : PlayableBehaviour
    {
        public string StateName { get; set; }
        public float TransitionDuration { get; set; }
        public AnimatorTransitionClip.TransitionMethod TransitionMethod { get; set; }
        private UnityEngine.Animator _animator;
        
        private bool _hasPlayed = false;
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            _animator = playerData as UnityEngine.Animator;
            
            if (_animator == null)
            {
                UnityEngine.Debug.LogWarningFormat("No Animator assigned!");
                return;
            }

            if (_hasPlayed == false && UnityEngine.Application.isPlaying)
            {
                Transition();
                _hasPlayed = true;
            }
        }
        
        private void Transition()
        {
            // CrossFade reads TransitionDuration as a fraction of the target state's length, while
            // CrossFadeInFixedTime reads it as seconds; for example, 0.5 is half the state versus
            // half a second.
            switch (TransitionMethod)
            {
                case AnimatorTransitionClip.TransitionMethod.CrossFade:
                    _animator.CrossFade(StateName, TransitionDuration);
                    break;
                case AnimatorTransitionClip.TransitionMethod.CrossFadeInFixedTime:
                    _animator.CrossFadeInFixedTime(StateName, TransitionDuration);
                    break;
            }
        }
    }
}
