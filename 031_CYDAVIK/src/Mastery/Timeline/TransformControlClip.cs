/*
 * Clip asset holding fixed transform values and apply flags, which are copied unchanged into a new
 * TransformControlBehaviour for each playable.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline
{
    [Serializable]
    public class TransformControlClip : PlayableAsset, ITimelineClipAsset
    {
        /// <summary>
        /// Position and rotation are applied by default and scale is not, so a fresh clip moves the
        /// target to the local origin with zero local rotation.
        /// </summary>
        [SerializeField]
        private bool _applyPosition = true;

        [SerializeField]
        private Vector3 _position;

        [SerializeField]
        private bool _applyRotation = true;

        [Space]
        [SerializeField]
        private Vector3 _rotation;

        /// <summary>
        /// _scale defaults to (0, 0, 0), so enabling _applyScale without setting a value shrinks
        /// the target to zero size.
        /// </summary>
        [Space]
        [SerializeField]
        private Vector3 _scale;

        [SerializeField]
        private bool _applyScale;

        [Space]
        [SerializeField]
        private bool _applyAsWorldSpace;

        public ClipCaps clipCaps { get; private set; }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<TransformControlBehaviour>.Create(graph, 0);
            var behaviour = playable.GetBehaviour();

            behaviour.Position = _position;
            behaviour.ApplyPosition = _applyPosition;

            behaviour.Rotation = _rotation;
            behaviour.ApplyRotation = _applyRotation;

            behaviour.Scale = _scale;
            behaviour.ApplyScale = _applyScale;

            behaviour.ApplyAsWorldSpace = _applyAsWorldSpace;

            return playable;
        }
    }
}
