/*
 * Timeline clip asset that stores a target state name, a transition duration and a cross-fade
 * method, and copies them into a fresh AnimatorTransitionBehaviour each time a playable is
 * created.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    [Serializable]
    public class AnimatorTransitionClip : PlayableAsset, ITimelineClipAsset
    {
        public enum TransitionMethod
        {
            CrossFade,
            CrossFadeInFixedTime
        }
        
        [SerializeField]
        private string _stateName;
        [SerializeField]
        private float _transitionDuration = 0.5f;
        [SerializeField]
        private TransitionMethod _transitionMethod = TransitionMethod.CrossFadeInFixedTime;

        /// <inheritdoc/>
        public ClipCaps clipCaps { get; private set; }

        /// <inheritdoc/>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            // The 0 is the input count: this playable takes no inputs.
            var playable = ScriptPlayable<AnimatorTransitionBehaviour>.Create(graph, 0);
            var behaviour = playable.GetBehaviour();
            behaviour.StateName = _stateName;
            behaviour.TransitionDuration = _transitionDuration;
            behaviour.TransitionMethod = _transitionMethod;
            return playable;
        }
    }
}
