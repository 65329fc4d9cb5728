/*
 * Clip asset that copies its blending choices into a new TransformBlendBehaviour. It resolves the
 * end transform, and the start transform when one is needed, through setup references.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline
{
    public class TransformBlendClip : TimelineClipBase
    {
        [SerializeField]
        private TransformBlendBehaviour.BlendingMethod _blendingMethod;

        [Tooltip("Curve used for blending if blending method is set to UserDefinedCurve. Must be 0-1 on both axes.")]
        [SerializeField]
        private AnimationCurve _userDefinedAnimationCurve;

        /// <summary>
        /// By default only position is blended, starting from the bound transform's own pose at the
        /// clip's first frame.
        /// </summary>
        [SerializeField]
        private bool _blendPosition = true;

        [SerializeField]
        private bool _blendRotation;

        [SerializeField]
        private bool _blendScale;

        [Tooltip("If this is enabled the bound transforms values at the beginning of the clip are used for the start values.")]
        [SerializeField]
        private bool _currentTransformIsStart = true;

        [SerializeField]
        private TimelineSetupReference_Transform _startTransform;

        [SerializeField]
        private TimelineSetupReference_Transform _endTransform;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<TransformBlendBehaviour>.Create(graph, 0);
            var blend = playable.GetBehaviour();

            blend.BlendMethod = _blendingMethod;

            blend.DoBlendPosition = _blendPosition;
            blend.DoBlendRotation = _blendRotation;
            blend.DoBlendScale = _blendScale;

            blend.CurrentTransformIsStart = _currentTransformIsStart;

            // A start transform is resolved only when the clip does not snapshot the current pose;
            // otherwise StartTransform stays null and the blend methods use the snapshot instead.
            if (!blend.CurrentTransformIsStart)
            {
                blend.StartTransform = _startTransform.Transform(true);
            }

            blend.EndTransform = _endTransform.Transform(false);

            // The curve is copied even for Linear blending, where it is never evaluated.
            blend.UserDefinedCurve = _userDefinedAnimationCurve;

            return playable;
        }
    }
}
