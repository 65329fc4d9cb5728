/*
 * Applies a walker's motion to its Transform and Animator. Positions are exchanged in ground-level
 * coordinates, with the model's vertical offset added on write and removed on read. Animation
 * states set Animator parameters named by the active walk style, and pausing sets the Animator's
 * speed.
 */
using CYDAVIK.Mastery.Core.Animation;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.PathFinding
{
    public class WalkerView : View<IWalkerModel>, IWalkerView
    {
        private bool _canWalk;
        private bool _isFinalStep;
        private StepInfo _currentStep;
        private WalkAnimationState _animationState;
        private Animator _animator;

        [InjectReference]
        public IUnityLifeCycleComponent UnityLifeCycleComponent { get; private set; }
               
        [InjectReference]
        private Transform _transform;
        private Vector3 _baseVerticalOffset;

        public WalkAnimationState AnimationState
        {
            get
            {
                return _animationState;
            }
            set
            {
                SetAnimationState(value);
            }
        }
        public Vector3 Position
        {
            get
            {
                // With a base offset of 0.5, a transform at y 1.5 reads as y 1.0, and writing y
                // 1.0 puts the transform back at 1.5.
                return _transform.position - _baseVerticalOffset;
            }
            set
            {
                _transform.position = value + _baseVerticalOffset;
            }
        }
        public Quaternion Rotation
        {
            get
            {
                return _transform.rotation;
            }
            set
            {
                _transform.rotation = value;
            }
        }
        
        public override void OnReady()
        {
            base.OnReady();
            
            _baseVerticalOffset = Vector3.up * Model.BaseVerticalOffset;

            _animator = TransformUtilities.GetComponentInChild<Animator>(_transform, Model.AnimatorPath, true);
        }

        private void SetAnimationState (WalkAnimationState value)
        {
            // Without an Animator the state is not recorded either, so the controller's per-frame
            // check keeps calling this setter, which returns at once.
            if(_animator == null)
            {
                return;
            }
           
            // InJump sets the style's bool parameter and fires its trigger, PostLanding clears the
            // bool, and PreTakeOff only records the state. Null or empty parameter names are
            // skipped, and any other value throws before it is recorded.
            switch(value)
            {
                case WalkAnimationState.InJump:
                    if (!string.IsNullOrEmpty(Model.ActiveWalkStyle.BoolParameter))
                    {
                        _animator.SetBool(Model.ActiveWalkStyle.BoolParameter, true);
                    }
                    if (!string.IsNullOrEmpty(Model.ActiveWalkStyle.TriggerParameter))
                    {
                        _animator.SetTrigger(Model.ActiveWalkStyle.TriggerParameter);
                    }
                    break;
                case WalkAnimationState.PostLanding:
                    if (!string.IsNullOrEmpty(Model.ActiveWalkStyle.BoolParameter))
                    {
                        _animator.SetBool(Model.ActiveWalkStyle.BoolParameter, false);
                    }
                    break;
                case WalkAnimationState.PreTakeOff:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }

            _animationState = value;
        }

        public void SetPaused(bool value)
        {
            if (_animator != null)
            {
                // Resuming sets the speed to 1, not to any speed the Animator had before pausing.
                _animator.speed = value ? 0 : 1;
            }
        }        
    }
}
