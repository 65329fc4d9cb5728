/*
 * Moves the bound transform each frame from a start pose toward EndTransform over the clip's
 * length. On the first frame processed in play mode, Initialize records the clip duration and, if
 * CurrentTransformIsStart is set, snapshots the target's world position, rotation and local scale.
 * Every frame then divides the playable's time by that duration and feeds the fraction, directly
 * or through UserDefinedCurve, into the blend of each enabled channel. The end pose and any
 * StartTransform are read live each frame, so moving them during the clip changes the path.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline
{
    public class TransformBlendBehaviour : PlayableBehaviour
    {
        private           bool                 _hasPlayed;

        /// <summary>
        /// _clipDuration is set once in Initialize, while _normalizedTime is recomputed each frame
        /// as the time divided by the duration.
        /// </summary>
        private           double _clipDuration   = 0;
        private           double _normalizedTime = 0;

        public Vector3    StartPosition { get; set; }
        public Quaternion StartRotation { get; set; }
        public Vector3    StartScale    { get; set; }

        public AnimationCurve UserDefinedCurve { get; set; }

        public BlendingMethod BlendMethod { get; set; }

        public bool DoBlendPosition { get; set; }
        public bool DoBlendRotation { get; set; }
        public bool DoBlendScale    { get; set; }

        public bool CurrentTransformIsStart { get; set; }

        public Transform TargetTransform { get; set; }
        
        public Transform StartTransform { get; set; }
        public Transform EndTransform   { get; set; }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (!Application.isPlaying)
            {
                return;
            }

            // The binding is re-read every frame, replacing TargetTransform. A missing binding
            // logs a warning and skips both initialization and blending.
            TargetTransform = playerData as Transform;

            if (TargetTransform == null)
            {
                Debug.LogWarningFormat("No GameObject assigned!");
                return;
            }

            if (!_hasPlayed)
            {
                Initialize(playable);
                _hasPlayed = true;
            }

            // For example, 0.5 s into a 2 s clip gives 0.25. Vector3.Lerp and Quaternion.Slerp
            // clamp the fraction to the range 0 to 1, so times past the end hold the end pose.
            _normalizedTime = playable.GetTime() / _clipDuration;

            if (DoBlendPosition)
            {
                BlendPosition();
            }

            if (DoBlendRotation)
            {
                BlendRotation();
            }

            if (DoBlendScale)
            {
                BlendScale();
            }
        }

        private void Initialize(Playable playable)
        {
            _clipDuration = playable.GetDuration();

            //Set initial values
            if (CurrentTransformIsStart)
            {
                StartPosition = TargetTransform.position;
                StartRotation = TargetTransform.rotation;
                StartScale = TargetTransform.localScale;
            }
        }

        private void BlendPosition()
        {
            Vector3 startValue;

            // Snapshot start values stay fixed, while StartTransform is sampled each frame.
            if (CurrentTransformIsStart)
            {
                startValue = StartPosition;
            }
            else
            {
                startValue = StartTransform.position;
            }

            float timeFraction = 0;

            // Linear uses the time fraction as it is, while UserDefinedCurve maps it through the
            // curve. For example, an ease-in curve returning 0.1 at 0.25 moves the target 10% of
            // the way.
            switch (BlendMethod)
            {
                case BlendingMethod.Linear:
                    timeFraction = (float)_normalizedTime;
                    break;

                case BlendingMethod.UserDefinedCurve:
                    timeFraction = UserDefinedCurve.Evaluate((float)_normalizedTime);
                    break;
            }

            // Position blends in world space, whereas BlendScale reads and writes localScale.
            TargetTransform.position = Vector3.Lerp(startValue, EndTransform.position, timeFraction);
        }

        private void BlendRotation()
        {
            Quaternion startValue;

            if (CurrentTransformIsStart)
            {
                startValue = StartRotation;
            }
            else
            {
                startValue = StartTransform.rotation;
            }
            
            float timeFraction = 0;

            switch (BlendMethod)
            {
                case BlendingMethod.Linear:
                    timeFraction = (float)_normalizedTime;
                    break;

                case BlendingMethod.UserDefinedCurve:
                    timeFraction = UserDefinedCurve.Evaluate((float)_normalizedTime);
                    break;
            }

            TargetTransform.rotation = Quaternion.Slerp(startValue, EndTransform.rotation, timeFraction);
        }

        private void BlendScale()
        {
            Vector3 startValue;

            if (CurrentTransformIsStart)
            {
                startValue = StartScale;
            }
            else
            {
                startValue = StartTransform.localScale;
            }
            
            float timeFraction = 0;

            switch (BlendMethod)
            {
                case BlendingMethod.Linear:
                    timeFraction = (float)_normalizedTime;
                    break;

                case BlendingMethod.UserDefinedCurve:
                    timeFraction = UserDefinedCurve.Evaluate((float)_normalizedTime);
                    break;
            }

            TargetTransform.localScale = Vector3.Lerp(startValue, EndTransform.localScale, timeFraction);
        }

        public enum BlendingMethod
        {
            Linear,
            UserDefinedCurve,
        }
    }
}
