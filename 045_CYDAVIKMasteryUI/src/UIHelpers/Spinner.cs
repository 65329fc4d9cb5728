/*
 * Spins an object's local rotation forever at a constant speed using a DOTween tween.
 */
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.MasteryUI.UIHelpers
{
    public class Spinner : MonoBehaviour
    {
        /// <summary>
        /// Each axis turns by plus or minus this many degrees in one loop.
        /// </summary>
        private const float SpinRotation = 359f;

        [SerializeField]
        private float RotateTimeSeconds = 2f;

        [SerializeField]
        private RotationType RotateX;

        [SerializeField]
        private RotationType RotateY;

        /// <summary>
        /// With the defaults, the tween turns the object by -359 degrees about Z every 2 seconds.
        /// </summary>
        [SerializeField]
        private RotationType RotateZ = RotationType.Negative;

        private void Start()
        {
            float axisRotationX = GetAxisRotation(RotateX);
            float axisRotationY = GetAxisRotation(RotateY);
            float axisRotationZ = GetAxisRotation(RotateZ);

            var angleToRotate = new Vector3(axisRotationX, axisRotationY, axisRotationZ);

            // FastBeyond360 makes the tween follow the full angle instead of the shortest path.
            // SetLoops(-1) repeats it without end, and Linear ease keeps the speed steady.
            transform.DOLocalRotate(angleToRotate, RotateTimeSeconds, RotateMode.FastBeyond360)
                .SetLoops(-1)
                .SetEase(Ease.Linear);
        }

        private float GetAxisRotation(RotationType rotationType)
        {
            switch (rotationType)
            {
                case RotationType.Positive:
                    return SpinRotation;
                case RotationType.Negative:
                    return -SpinRotation;
                // NoRotation falls through to here and leaves that axis at 0.
                default:
                    return 0;
            }
        }
    }

    internal enum RotationType
    {
        NoRotation,
        Positive,
        Negative
    }
}
