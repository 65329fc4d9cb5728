/*
 * Precomputes everything needed to animate one hop between two points from a WalkStyle asset. It
 * sets a jump height scaled by the step's length and a random factor, picks a jump curve from the
 * vertical change, and lays out the timings of the grounded and airborne phases. It also sets the
 * yaw rotation to face along the step. All values are fixed in the constructor and exposed through
 * read-only properties.
 */
using CYDAVIK.Mastery.Reading.Utilities;
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.PathFinding
{
    [Serializable]
    public struct StepInfo
    {
        public Vector3 StartPosition { get; private set; }
        public Vector3 EndPosition { get; private set; }
        public float MaxJumpHeight { get; private set; }
        public AnimationCurve JumpCurve { get; private set; }
        public bool IsFinalStep { get; private set; }
        public Quaternion TargetRotation { get; private set; }
        public Vector3 Durations { get; private set; }
        public Vector3 Delays { get; private set; }

        public StepInfo(Vector3 startPosition, Vector3 endPosition, float maxStepDistance, WalkStyle activeWalkStyle, bool isFinalStep, bool shouldUsePerfectFacing) : this()
        {
            StartPosition = startPosition;
            EndPosition = endPosition;
            // Despite its name this holds the full displacement from start to end, not a halfway
            // point; both its length and its vertical part are used below.
            Vector3 midpoint = EndPosition - StartPosition;

            float random = MathUtilities.GetRandom(activeWalkStyle.JumpHeightVariance.x, activeWalkStyle.JumpHeightVariance.y);
            // A full-length step gets the whole styled height, and shorter steps get
            // proportionally less. Example: JumpHeight 1, random factor 1.2, a step of length 0.5
            // with maxStepDistance 1 gives 1 × 1.2 × 0.5 = 0.6.
            MaxJumpHeight = activeWalkStyle.JumpHeight * random * (midpoint.magnitude / maxStepDistance);
            // The threshold is half the jump height, so with height 0.6 a rise above 0.3 picks the
            // rising curve and a drop below -0.3 picks the falling one.
            JumpCurve = GetCurveFromDisplacement(activeWalkStyle, midpoint.y, MaxJumpHeight / 2);
            IsFinalStep = isFinalStep;

            // Durations holds, in order: ground time before takeoff, air time, and ground time
            // after landing.
            Durations = new Vector3(activeWalkStyle.GroundedDelays.x, activeWalkStyle.AirDuration, activeWalkStyle.GroundedDelays.y);
            // Delays are running totals of Durations, giving the time each phase ends. Example:
            // GroundedDelays (0.1, 0.2) and AirDuration 0.5 give Durations (0.1, 0.5, 0.2) and
            // Delays (0.1, 0.6, 0.8).
            Delays = new Vector3(Durations.x, Durations.x + Durations.y, Durations.x + Durations.y + Durations.z);

            // The yaw is measured about the up axis from -forward. A step toward -z gives 0, a
            // step toward +z gives 180, and a step toward +x gives -90.
            float priorFacingAngle = Vector3.SignedAngle(-Vector3.forward, midpoint, Vector3.up);
            TargetRotation = Quaternion.Euler(0, shouldUsePerfectFacing ? priorFacingAngle : GetNewFacingAngle(priorFacingAngle), 0);
        }

        /// <summary>
        /// Worked example: 150 stays 150, folds to 30, and returns 15; -100 folds to 80 and returns
        /// -40. The result always lies within [-45, 45].
        /// </summary>
        private static float GetNewFacingAngle(float oldFacingAngle)
        {
            // Get the range of (-180, 180]
            float newFacingAngle = oldFacingAngle % 360f;
            if (newFacingAngle <= -180.0f) { newFacingAngle += 360.0f; }
            if (newFacingAngle > 180.0f) { newFacingAngle -= 360.0f; }

            // Fold the magnitude into the range [0, 90]
            float magnitudeAngle = Math.Abs(newFacingAngle);
            if (magnitudeAngle >= 90f) { magnitudeAngle = 180f - magnitudeAngle; }

            // Scale down the output by 50%
            return 0.5f * magnitudeAngle * Math.Sign(newFacingAngle);
        }

        // Legacy method
        private static float GetNewFacingAngleLegacy(float oldFacingAngle)
        {
            if (oldFacingAngle >= 165)
            {
                return 8;
            }
            else if (oldFacingAngle <= -165)
            {
                return -8;
            }
            else if (oldFacingAngle >= 115)
            {
                return 45;
            }
            else if (oldFacingAngle <= -115)
            {
                return -45;
            }
            else if (oldFacingAngle >= 60)
            {
                return 35;
            }
            else if (oldFacingAngle <= -40)
            {
                return -35;
            }
            else if (oldFacingAngle >= 35)
            {
                return 15;
            }
            else if (oldFacingAngle <= -35)
            {
                return -15;
            }
            else if (oldFacingAngle >= 15)
            {
                return 8;
            }
            else if (oldFacingAngle <= -15)
            {
                return -8;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// JumpCurves is indexed as 0 for level steps, 1 for rising steps and 2 for falling steps,
        /// so the style needs at least three curves.
        /// </summary>
        private static AnimationCurve GetCurveFromDisplacement(WalkStyle walkStyle, float displacementHeight, float jumpCurveThreshold)
        {
            if (displacementHeight > jumpCurveThreshold)
            {
                return walkStyle.JumpCurves[1];
            }
            else if (displacementHeight < -jumpCurveThreshold)
            {
                return walkStyle.JumpCurves[2];
            }
            else
            {
                return walkStyle.JumpCurves[0];
            }
        }
    }
}
