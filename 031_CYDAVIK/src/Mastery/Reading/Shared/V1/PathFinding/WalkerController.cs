/*
 * Moves a walker toward TargetPosition as a series of steps, each split into a pre-jump, an
 * airborne and a post-jump phase whose timings come from a StepInfo. Start plans the first step
 * and registers with IWalkerUpdateService. The service then calls UpdatePosition each frame while
 * IsStepInProgress is true, and ProcessNextStep or completion once a step ends. Position, rotation
 * and animation states are written to the view, and state changes are broadcast through
 * StateUpdated and, at the end, WalkCompleted. OnReady must run first, as it allocates the physics
 * buffers and gives both events a handler.
 */
using CYDAVIK.Kabash.V1.Core;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Core.Animation;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.PathFinding
{
    public class WalkerController : Controller<IWalkerModel, IWalkerView>, IWalkerController
    {
        #region Dependencies

        [Inject]
        private IWalkerUpdateService _walkerUpdateService;

        [Inject]
        private ILogService _logService;

        #endregion

        #region Fields / Properties
        
        public const float DefaultMaxSpeed = 0f;

        public Vector3 TargetPosition { get; set; }
        public Quaternion TargetRotation { get; set; }

        /// <summary>
        /// When true, each step target is lifted out of any collider and then snapped down onto the
        /// nearest surface below it.
        /// </summary>
        public bool ShouldUsePhysicsSafeTarget { get; set; }
        public bool IsWalking { get; private set; }
        public bool IsStepInProgress { get; private set; }
        public bool IsFinalStep { get; private set; }

        public event WalkStateUpdateHandler StateUpdated;
        public event WalkStateUpdateHandler WalkCompleted;

        private Collider[] _targetColliders;
        /// <summary>
        /// Up to five hits are kept from the downward ray; the landing point is taken from the
        /// nearest one.
        /// </summary>
        private RaycastHit[] _targetRaycastHits;
        /// <summary>
        /// Seconds since the current step began, compared against the thresholds Delays.x, Delays.y
        /// and Delays.z in turn.
        /// </summary>
        private float _currentDelayTime;
        private Quaternion _lastRotation;
        private StepInfo _currentStep;

        private WalkState _walkState;
        public WalkState WalkState
        {
            get
            {
                return _walkState;
            }
            set
            {
                SetWalkState(value);
            }
        }

        #endregion

        #region Base Methods
        
        public override void OnReady()
        {
            base.OnReady();

            // These hooks keep the service list in step with the GameObject: disabling or
            // destroying drops the walker, and re-enabling adds it back only while it is still
            // walking.
            View.UnityLifeCycleComponent.Destroyed += OnDestroyed;
            View.UnityLifeCycleComponent.Disabled += OnDisabled;
            View.UnityLifeCycleComponent.Enabled += OnEnabled;

            _targetColliders = new Collider[1];
            _targetRaycastHits = new RaycastHit[5];

            // The no-op handlers let SetWalkState invoke both events without null checks; any
            // handler attached before OnReady is replaced here.
            StateUpdated = (a, b) => { };
            WalkCompleted = (a, b) => { };
        }

        #endregion

        #region Unity Listeners

        public void OnDestroyed(object sender, EventArgs e)
        {
            _walkerUpdateService.RemoveWalker(this);
        }

        public void OnDisabled(object sender, EventArgs e)
        {
            _walkerUpdateService.RemoveWalker(this);
        }

        public void OnEnabled(object sender, EventArgs e)
        {
            if (IsWalking)
            {
                _walkerUpdateService.AddWalker(this);
            }
        }

        #endregion

        #region Public Methods

        public void SetPaused(bool value)
        {
            View.SetPaused(value);
        }

        /// <summary>
        /// Every earlier WalkCompleted subscriber is dropped, leaving one that unregisters this
        /// walker from the service when completion fires.
        /// </summary>
        public void ResetWalkCompletedListeners()
        {
            WalkCompleted = null;
            WalkCompleted += (a,b) => { _walkerUpdateService.RemoveWalker(this); };
        }

        /// <summary>
        /// StateUpdated is raised on every assignment, even with an unchanged value, and
        /// WalkCompleted is raised as well for WalkState.WalkCompleted; both need OnReady to have
        /// run.
        /// </summary>
        private void SetWalkState (WalkState value)
        {
            _walkState = value;

            StateUpdated(this, WalkStateUpdatedArgs.GetDefault(value));

            if (value == WalkState.WalkCompleted)
            {
                WalkCompleted(this, WalkStateUpdatedArgs.GetDefault(value));
            }
        }

        public void Start(bool shouldResetCompletedListeners = false)
        {
            if (shouldResetCompletedListeners)
            {
                ResetWalkCompletedListeners();
            }

            // The first step is planned before IsWalking is set and before registration, so the
            // service's first tick already finds a step in progress.
            ProcessNextStep();
            IsWalking = true;
            _walkerUpdateService.AddWalker(this);
        }

        /// <summary>
        /// Stop does not remove the walker from the service; the current step ends where it is, and
        /// the service then sees IsWalking false and leaves it idle.
        /// </summary>
        public void Stop()
        {
            IsWalking = false;
            IsStepInProgress = false;
            WalkState = WalkState.WalkCancelled;
        }

        public void UpdatePosition(float deltaTime)
        {
            // When a phase ends the accumulator is clamped to its threshold, so time overshooting
            // it in that frame is dropped rather than carried into the next phase.
            _currentDelayTime += deltaTime;

            switch (WalkState)
            {

                case WalkState.PreJump:
                    if (View.AnimationState != WalkAnimationState.InJump)
                    {
                        View.AnimationState = WalkAnimationState.InJump;
                    }

                    if (_currentDelayTime >= _currentStep.Delays.x)
                    {
                        _currentDelayTime = _currentStep.Delays.x;
                        WalkState = WalkState.InJump;
                    }
                    // Turns from the step's starting rotation toward its target rotation; on the
                    // frame the phase ends the clamp makes the fraction exactly 1.
                    View.Rotation = Quaternion.Lerp(_lastRotation, _currentStep.TargetRotation, _currentDelayTime / _currentStep.Delays.x);
                    break;

                case WalkState.InJump:
                    if (_currentDelayTime >= _currentStep.Delays.y)
                    {
                        _currentDelayTime = _currentStep.Delays.y;
                        WalkState = WalkState.PostJump;
                    }

                    // Time since take-off divided by the airborne duration gives the jump
                    // fraction: with Durations.x 0.2 and Durations.y 0.5, an accumulator of 0.45
                    // gives (0.45 - 0.2) / 0.5 = 0.5, the middle of the arc.
                    var airborneTime = _currentDelayTime - _currentStep.Durations.x;
                    View.Position = FindCurrentAirbornePosition(airborneTime / _currentStep.Durations.y);
                    break;

                case WalkState.PostJump:
                    if (View.AnimationState != WalkAnimationState.PostLanding)
                    {
                        View.AnimationState = WalkAnimationState.PostLanding;
                    }

                    if (_currentDelayTime >= _currentStep.Delays.z)
                    {
                        _currentDelayTime = _currentStep.Delays.z;
                        _lastRotation = _currentStep.TargetRotation;
                        IsStepInProgress = false;
                    }

                    // On the last step, or once walking is off, the rotation eases from the step
                    // target back to identity across the post-jump window: with Delays.y 0.7 and
                    // Delays.z 1.0, an accumulator of 0.85 gives a fraction of 0.5.
                    if (_currentStep.IsFinalStep || !IsWalking)
                    {
                        View.Rotation = Quaternion.Lerp(_currentStep.TargetRotation, Quaternion.Euler(0,0,0), (_currentDelayTime - _currentStep.Delays.y) / (_currentStep.Delays.z - _currentStep.Delays.y));
                    }

                    break;
            }
        }

        /// <summary>
        /// The base point moves on a straight line from start to end, height difference included,
        /// and the jump curve scaled by MaxJumpHeight is added on world up; a curve value of 1 with
        /// a height of 0.3 puts the walker 0.3 above that line.
        /// </summary>
        private Vector3 FindCurrentAirbornePosition(float normalizedTime)
        {
            var horizontalPosition = Vector3.Lerp(_currentStep.StartPosition, _currentStep.EndPosition, normalizedTime);
            var verticalPosition = _currentStep.JumpCurve.Evaluate(normalizedTime) * _currentStep.MaxJumpHeight;
            
            return horizontalPosition + (Vector3.up * verticalPosition);
        }

        public void ProcessNextStep()
        {
            WalkState = WalkState.PreJump;

            // The step length is StepDistance times a factor drawn between GlobalVariance.x and
            // GlobalVariance.y; a StepDistance of 0.4 and a factor of 1.1 give 0.44.
            var variance = MathUtilities.GetRandom(Model.ActiveWalkStyle.GlobalVariance.x, Model.ActiveWalkStyle.GlobalVariance.y);
            var desiredDistance = Model.ActiveWalkStyle.StepDistance * variance;
            var target = GetStepTargetPosition(desiredDistance, out var isFinalStep);

            _currentStep = new StepInfo(View.Position, target, desiredDistance, Model.ActiveWalkStyle, isFinalStep, Model.ActiveWalkStyle.ShouldUsePerfectFacing);
            IsFinalStep = _currentStep.IsFinalStep;
            _lastRotation = View.Rotation;
            _currentDelayTime = 0;

            IsStepInProgress = true;
        }
        
        /// <summary>
        /// The walk ends on TargetPosition when the step would reach or pass it, or when the step
        /// is at or below MinCutoffDistance. For example, with 0.3 left and a step of 0.44, the
        /// target itself is returned and marked final. Otherwise the walker moves stepDistance
        /// along the straight line toward the target.
        /// </summary>
        private Vector3 GetStepTargetPosition(float stepDistance, out bool isFinalStep)
        {
            isFinalStep = false;
            
            Vector3 target;
            if (stepDistance >= Vector3.Distance(TargetPosition, View.Position) ||
                stepDistance <= Model.ActiveWalkStyle.MinCutoffDistance)
            {
                target = TargetPosition;
                isFinalStep = true;
            }
            else
            {
                target = View.Position + (Vector3.Normalize(TargetPosition - View.Position) * stepDistance);
                    
                if (ShouldUsePhysicsSafeTarget)
                {
                    bool canLand = false;
                    while (!canLand)
                    {
                        // A zero-radius sphere tests only the point itself; while that point lies
                        // inside a collider it is raised by 0.5 and tested again.
                        if (Physics.OverlapSphereNonAlloc(target, 0, _targetColliders) == 0)
                        {
                            canLand = true;
                        }
                        else
                        {
                            target += Vector3.up * .5f;
                        }
                    }
                }
            }

            if (ShouldUsePhysicsSafeTarget)
            {
                var hits = Physics.RaycastNonAlloc(target, Vector3.down, _targetRaycastHits);
                if (hits > 0)
                {
                    var nearest = 0;
                    // RaycastNonAlloc returns hits in no guaranteed order, so the shortest
                    // distance is searched for; with no hit the target is left as it was.
                    for (var i = 1; i < hits; i++)
                    {
                        if (_targetRaycastHits[i].distance < _targetRaycastHits[nearest].distance)
                        {
                            nearest = i;
                        }
                    }
                    target = _targetRaycastHits[nearest].point;
                }
            }

            return target;
        }

        #endregion
    }
}
