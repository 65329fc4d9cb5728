/*
 * Writes fixed position, Euler rotation and scale values to the transform bound to its track,
 * once, on the first frame processed in play mode. Each channel has its own apply flag, and
 * ApplyAsWorldSpace chooses world or local coordinates for position and rotation.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline
{
    [Serializable]
    public class TransformControlBehaviour : PlayableBehaviour
    {
        private Transform _transform;
        private bool _hasPlayed;

        public Vector3 Position          { get; set; }
        public bool    ApplyPosition     { get; set; }
        public Vector3 Rotation          { get; set; }
        public bool    ApplyRotation     { get; set; }
        public Vector3 Scale             { get; set; }
        public bool    ApplyScale        { get; set; }
        public bool    ApplyAsWorldSpace { get; set; }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            // Unlike in the sibling behaviours, the binding is read and checked before the
            // play-mode test, so a missing binding also logs a warning outside play mode.
            _transform = playerData as Transform;

            if (_transform == null)
            {
                Debug.LogWarningFormat("No Transform assigned!");
                return;
            }

            // Before play mode begins, frames pass without applying anything, and _hasPlayed
            // remains false.
            if (!_hasPlayed && Application.isPlaying)
            {
                UpdateTransform();
                _hasPlayed = true;
            }

        }

        private void UpdateTransform()
        {
            if (ApplyPosition)
            {
                UpdatePosition();
            }

            if (ApplyRotation)
            {
                UpdateRotation();
            }

            if (ApplyScale)
            {
                UpdateScale();
            }
        }

        private void UpdatePosition()
        {
            if (ApplyAsWorldSpace)
            {
                _transform.position = Position;
            }
            else
            {
                _transform.localPosition = Position;
            }
        }

        private void UpdateRotation()
        {
            if (ApplyAsWorldSpace)
            {
                // Angles are in degrees; for example, (0, 90, 0) turns the target a quarter turn
                // about the vertical axis.
                _transform.eulerAngles = Rotation;
            }
            else
            {
                _transform.localEulerAngles = Rotation;
            }
        }

        private void UpdateScale()
        {
            // Scale is always local, and ApplyAsWorldSpace has no effect on it.
            _transform.localScale = Scale;
        }
    }
}
