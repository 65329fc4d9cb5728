/*
 * Holds a walking style's tuning values as a ScriptableObject asset, editable in the Unity
 * inspector and exposed through read-only properties. StepInfo reads the jump height, height
 * variance, jump curves, air time and grounded delays from it to build each step.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.PathFinding
{
    /// <summary>
    /// CreateAssetMenu adds a menu entry in the Unity editor for creating new style assets.
    /// </summary>
    [System.Serializable, CreateAssetMenu(fileName = "NewWalkStyle", menuName = "Northwind Studio/Reading/Create WalkStyle", order = 370)]
    public class WalkStyle : ScriptableObject
    {
        [SerializeField] private float _stepDistance;
        [SerializeField] private Vector2 _globalVariance;
        [Space]
        [SerializeField] private float _jumpHeight;
        /// <summary>
        /// x and y are the lower and upper bounds of the random multiplier StepInfo applies to the
        /// jump height.
        /// </summary>
        [SerializeField] Vector2 _jumpHeightVariance;
        [Space]
        [SerializeField] private AnimationCurve[] _jumpCurves;
        [Space]
        [SerializeField] private float _airDuration;
        /// <summary>
        /// x is the ground time before takeoff and y the ground time after landing; StepInfo places
        /// the air duration between them.
        /// </summary>
        [SerializeField] private Vector2 _groundedDelays;
        /// <summary>
        /// StepInfo receives the facing flag as a constructor argument. When it is true, the raw
        /// step angle is used; when it is false, the angle is folded and halved.
        /// </summary>
        [SerializeField] private bool _shouldUsePerfectFacing;
        [Space]
        [SerializeField] private string _triggerParameter;
        [SerializeField] private string _boolParameter;
        [SerializeField] private float _minCutoffDistance;

        public WalkStyle NewWalkStyle()
        {
            return new WalkStyle();
        }

        public float MinCutoffDistance
        {
            get
            {
                return _minCutoffDistance;
            }
        }

        public float StepDistance
        {
            get
            {
                return _stepDistance;
            }
        }

        public Vector2 GlobalVariance
        {
            get
            {
                return _globalVariance;
            }
        }

        public float JumpHeight
        {
            get
            {
                return _jumpHeight;
            }
        }

        public Vector2 JumpHeightVariance
        {
            get
            {
                return _jumpHeightVariance;
            }
        }

        public AnimationCurve[] JumpCurves
        {
            get
            {
                return _jumpCurves;
            }
        }

        public float AirDuration
        {
            get
            {
                return _airDuration;
            }
        }

        public Vector2 GroundedDelays
        {
            get
            {
                return _groundedDelays;
            }
        }

        public string TriggerParameter
        {
            get
            {
                return _triggerParameter;
            }
        }

        public string BoolParameter
        {
            get
            {
                return _boolParameter;
            }
        }

        public bool ShouldUsePerfectFacing
        {
            get
            {
                return _shouldUsePerfectFacing;
            }
        }
    }
}
