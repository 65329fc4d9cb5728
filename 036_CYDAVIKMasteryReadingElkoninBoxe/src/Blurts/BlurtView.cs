/*
 * Drives one Unity character's look and motion from its model's state. OnReady must run first: it
 * reads the view data and subscribes to the model's state changes, then caches the animator, the
 * renderers and the shadow-owner transform that every later member uses. Shadow and
 * RandomAnimationControllers are assigned from outside and must be set before the first state
 * change arrives. Each state change sets visibility, shadow, idle-break controllers, rigidbody and
 * carried flag together. The playback methods set animator parameters or start tweens and return
 * promises; these resolve after a fixed wait or when the tween completes.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts
{
    internal class BlurtView : View<IBlurtModel>, IBlurtView
    {
        #region injected fields

        [Inject] private IWaitPromiseService _waitPromiseService;
        [Inject] private IGameDataService _gameDataService;
        [Inject] private IAnimatedTextureFactory _animatedTextureFactory;

        /// <summary>
        /// May be absent; SetRigidBodyEnabled checks for null, and SetAsIntroBlurt destroys it
        /// together with the collider.
        /// </summary>
        [InjectReference] private Rigidbody _rigidbody;

        #endregion
        
        private BlurtViewData _data;
        
        private Animator _animator;
        /// <summary>
        /// Cache of the value last written through AnimatorLinkPosition; the getter returns this
        /// cache and never reads the animator.
        /// </summary>
        private int _animatorLinkPosition;
        
        /// <summary>
        /// Holds only values assigned through AnimatorVersionParam; PlayElongatedSequence and
        /// LeaveDogsBack write the same animator float directly without updating it.
        /// </summary>
        private int _animatorVersionParam;
        
        /// <summary>
        /// Kept so that the next jump can kill a running one before it starts a new tween on the
        /// same transform.
        /// </summary>
        private Tween _jumpTween;
        /// <summary>
        /// Kept for the same reason as _jumpTween, for rotations.
        /// </summary>
        private Tween _rotateTween;

        private IAnimatedTextureController _animatedTextureController;
        
        /// <summary>
        /// Filled in OnReady with one entry per child returned under the skinned-mesh parent;
        /// SetMaterial writes to each entry.
        /// </summary>
        private Renderer[] _skinnedMeshRenderers;

        /// <summary>
        /// Remembered idle-break preference. States that turn the controllers off pass toTrack
        /// false, so this value survives and the Idle state can restore it.
        /// </summary>
        private bool _areIdleBreaksEnabled;
        
        [InjectReference] public Transform Transform { get; private set; }
        public IShadowController Shadow { get; set; }
        public List<IRandomAnimationController> RandomAnimationControllers { get; set; }
        public GameObject GameObject { get; private set; }

        public Vector3 RootPosition 
        { 
            get => Transform.position; 
            set => Transform.position = value; 
        }

        /// <summary>
        /// Example: with the root at (2, 0, 1) and an offset of (0, 0.5, 0), the result is (2, 0.5,
        /// 1); this needs OnReady to have set _data.
        /// </summary>
        public Vector3 CenterPosition => Transform.position + _data.CenterOffsetFromRoot;

        public Transform ShadowOwnerTransform { get; private set; }

        public int AnimatorLinkPosition 
        { 
            get => _animatorLinkPosition;
            set
            {
                // The int goes to the animator as a float first, so the cache changes only after
                // the animator call succeeds.
                _animator.SetFloat(_data.LinkPositionKey, value);
                _animatorLinkPosition = value;
            }
        }

        public int AnimatorVersionParam
        {
            get => _animatorVersionParam;
            set
            {
                _animator.SetFloat(_data.VersionParam, value);
                _animatorVersionParam = value;
            }
        }

        public bool AreIdleBreaksEnabled 
        { 
            get => _areIdleBreaksEnabled; 
            // The setter is tracked, so the value is stored and also pushed to every
            // random-animation controller at once.
            set => SetRandomAnimationsEnabled(value);
        }
        /// <summary>
        /// Changes only when SetRigidBodyEnabled is called with toTrack true, so untracked calls
        /// leave it at the last tracked value.
        /// </summary>
        public bool LastTrackedRigidBodyEnabledState { get; private set; }

        public override void OnReady()
        {
            base.OnReady();
            // Must come first, because every later step and member reads _data.
            _data = Model.ViewData;
            GameObject = Transform.gameObject;
            
            Model.StateChanged += OnStateChanged;

            // Guarded so that a repeated OnReady keeps the controller already running instead of
            // creating a second one.
            if (_animatedTextureController == null)
            {
                _animatedTextureController = _animatedTextureFactory.Create(Transform.gameObject, _data.AnimatedTextureSetupData);
                _animatedTextureController.Run();
            }
            
            _animator = Transform.GetOrAddComponentInChild<Animator>(_data.AnimatorPath, true);

            // The renderers are collected once here, so children added later are not affected by
            // SetMaterial.
            Transform[] skinnedMeshTransforms = Transform.GetChild(_data.SkinnedMeshParentPath, true).GetChildren();
            _skinnedMeshRenderers = new Renderer[skinnedMeshTransforms.Length];
            for (int i = 0; i < _skinnedMeshRenderers.Length; i++)
            {
                _skinnedMeshRenderers[i] = skinnedMeshTransforms[i].GetComponent<Renderer>();
            }

            ShadowOwnerTransform = Transform.GetChild(_data.ShadowOwnerPath, true);
        }
        
        public void ForceDesyncAnimator()
        {
            // Freezes the animator for a random 0 to 1.5 seconds and then restores the saved
            // speed. This shifts its playback phase against other animators that started at the
            // same moment.
            var cachedAnimatorSpeed = _animator.speed;
            _animator.speed = 0;
            _waitPromiseService.Run(MathUtilities.GetRandom(0f, 1.5f), "soundhound.coroutines")
                .Then(() => _animator.speed = cachedAnimatorSpeed);
        }

        public void SetActive(bool isActive)
        {
            GameObject.SetActive(isActive);
        }
        
        public void SetRigidBodyEnabled(bool toEnable, bool toTrack = true)
        {
            if (_rigidbody != null)
            {
                // Disabling makes the body kinematic, so physics stops moving it while the
                // transform is driven directly.
                _rigidbody.isKinematic = !toEnable;
            }

            if (toTrack)
            {
                LastTrackedRigidBodyEnabledState = toEnable;
            }
        }

        /// <summary>
        /// Maps each state to one fixed set of view settings; any state not listed throws. Idle is
        /// the only state that restores the tracked idle-break preference. Held is the only state
        /// that sets the carried flag.
        /// </summary>
        private void OnStateChanged(object sender, BlurtStateChangedArgs args)
        {
            switch (args.State)
            {
                case BlurtState.Idle:
                    GameObject.SetActive(true);
                    Shadow.IsEnabled = true;
                    SetRandomAnimationsEnabled(_areIdleBreaksEnabled);
                    SetRigidBodyEnabled(true);
                    SetIsCarried(false);
                    break;

                case BlurtState.Held:
                    GameObject.SetActive(true);
                    Shadow.IsEnabled = true;
                    // False for toTrack turns the controllers off without overwriting the stored
                    // preference that Idle restores.
                    SetRandomAnimationsEnabled(false, false);
                    SetRigidBodyEnabled(false);
                    SetIsCarried(true);
                    break;

                case BlurtState.Placed:
                case BlurtState.Moving:
                    GameObject.SetActive(true);
                    Shadow.IsEnabled = true;
                    SetRandomAnimationsEnabled(false, false);
                    SetRigidBodyEnabled(false);
                    SetIsCarried(false);
                    break;

                case BlurtState.Finished:
                    // Finished is the only state that hides the object and disables its shadow.
                    GameObject.SetActive(false);
                    Shadow.IsEnabled = false;
                    SetRandomAnimationsEnabled(false, false);
                    SetRigidBodyEnabled(false);
                    SetIsCarried(false);
                    break;

                case BlurtState.Celebrating:
                    GameObject.SetActive(true);
                    Shadow.IsEnabled = true;
                    SetRandomAnimationsEnabled(false, false);
                    SetRigidBodyEnabled(false);
                    // This case leaves the carried flag at its previous value; it only fires the
                    // celebrate trigger.
                    _animator.SetTrigger(_data.CelebrateTrigger);
                    break;

                default:
                    throw new System.ArgumentException($"args.State {args.State} is not defined.");
            }
        }

        private void SetIsCarried(bool isCarried)
        {
            // While the model reports Finished, the carried flag and carry trigger are left
            // untouched, including the SetIsCarried(false) call from the Finished case.
            if (Model.BlurtState == BlurtState.Finished)
            {
                return;
            }

            _animator.SetBool(_data.IsBeingCarriedFlag, isCarried);
            if (isCarried)
            {
                // The trigger fires only when carrying starts; clearing the flag sends no trigger.
                _animator.SetTrigger(_data.CarryTrigger);
            }
        }

        /// <summary>
        /// Each expression fires one trigger and returns a fixed wait, for example Excited waits
        /// 1.5 seconds and NormalJump 0.25 seconds. An expression not listed plays nothing and
        /// returns an already resolved promise.
        /// </summary>
        public IPromise PlayExpression(BlurtExpression expression)
        {
            switch (expression)
            {
                case BlurtExpression.Attraction:
                    _animator.SetTrigger(_data.AttractTrigger);
                    return _waitPromiseService.Run(0.5f, "soundhound.coroutines");
                    
                case BlurtExpression.Excited:
                    _animator.SetTrigger(_data.ExcitedTrigger);
                    return _waitPromiseService.Run(1.5f, "soundhound.coroutines");
                    
                case BlurtExpression.Surprised:
                    _animator.SetTrigger(_data.SurprisedTrigger);
                    return _waitPromiseService.Run(1.5f, "soundhound.coroutines");
                    
                case BlurtExpression.Disappointed:
                    _animator.SetTrigger(_data.DisappointedTrigger);
                    return _waitPromiseService.Run(1f, "soundhound.coroutines");
                    
                case BlurtExpression.Aghast:
                    _animator.SetTrigger(_data.AghastTrigger);
                    return _waitPromiseService.Run(1f, "soundhound.coroutines");
                    
                case BlurtExpression.NormalJump:
                    _animator.SetTrigger(_data.NormalJumpTrigger);
                    return _waitPromiseService.Run(0.25f, "soundhound.coroutines");
                    
                case BlurtExpression.PhonemeJump:
                    _animator.SetTrigger(_data.TappedTrigger);
                    return _waitPromiseService.Run(1f, "soundhound.coroutines");

                default:
                    return Promise.Resolved();
            }
        }

        public IPromise PlayLinkAnimation(bool toLink)
        {
            _animator.SetTrigger(toLink ? _data.LinkUpTrigger : _data.UnlinkTrigger);
            return _waitPromiseService.Run(0.5f, "soundhound.coroutines");
        }

        /// <summary>
        /// Returns a promise that resolves when this tween completes. A jump killed by a newer call
        /// does not complete, so its OnComplete callback does not run.
        /// </summary>
        public IPromise JumpToPosition(Vector3 position, float jumpPower, float jumpDuration)
        {
            IPromise tweenCompleted = new Promise();
            _jumpTween?.Kill();
            _jumpTween = Transform.DOJump(position, jumpPower, 1, jumpDuration);
            // The vertical displacement is measured from the transform's current position before
            // the tween moves it.
            SetJumpEase(_jumpTween, (position - Transform.position).y);
            _jumpTween.OnComplete(() => OnTweenComplete(tweenCompleted));
            return tweenCompleted;
        }

        private void SetJumpEase(Tween jumpTween, float verticalDisplacement)
        {
            // Example: from y 0 to y 0.003 the displacement is under 0.005, so the model's default
            // jump curve is used; from y 0 to y 1 the ease is OutCubic.
            if (Mathf.Abs(verticalDisplacement) < 0.005f)
            {
                jumpTween.SetEase(Model.DefaultJumpCurve.JumpCurve);
            }
            else
            {
                jumpTween.SetEase(Ease.OutCubic);
            }
        }

        public IPromise RotateToValue(Quaternion finalRotation, float duration)
        {
            IPromise tweenCompleted = new Promise();
            _rotateTween?.Kill();
            // Works like JumpToPosition: any running rotation is killed first, and the promise
            // resolves only when this tween completes.
            _rotateTween = Transform.DORotateQuaternion(finalRotation, duration)
                .OnComplete(() => OnTweenComplete(tweenCompleted));
            return tweenCompleted;
        }

        private void OnTweenComplete(IPromise promise)
        {
            promise.Resolve();
        }

        public IPromise PlayPhonemeAnimation(string phoneme)
        {
            var param = _gameDataService.GetPhonemeBlendValue(phoneme);
            // The blend value is set before the trigger, so the transition that the trigger starts
            // reads the new value.
            _animator.SetFloat(_data.PhonemeParam, param);
            _animator.SetTrigger(_data.PhonemeTrigger);
            return _waitPromiseService.Run(0.5f, "soundhound.coroutines");
        }

        public IPromise MoveToDogsBack()
        {
            _animator.SetTrigger(_data.ExitTrigger);
            return _waitPromiseService.Run(1f, "soundhound.coroutines");
        }

        public IPromise PlayUnison()
        {
            _animator.SetTrigger(_data.UnisonTrigger);
            return _waitPromiseService.Run(1f, "soundhound.coroutines");
        }

        public IPromise PlayElongatedSequence(string currentWord)
        {
            // The version comes from the game data for the word and is written straight to the
            // animator, outside the AnimatorVersionParam cache.
            int version = _gameDataService.GetElongatedSequenceBlendValue(currentWord);
            _animator.SetFloat(_data.VersionParam, version);
            _animator.SetTrigger(_data.ElongatedJumpTrigger);
            return _waitPromiseService.Run(2f, "soundhound.coroutines");
        }

        public IPromise LeaveDogsBack(bool isSuccess, int version)
        {
            // The version and the card-earned flag are both set before the leave trigger fires;
            // the returned wait is 3.3 seconds.
            _animator.SetFloat(_data.VersionParam, version);
            _animator.SetBool(_data.IsCardEarnedFlag, isSuccess);
            _animator.SetTrigger(_data.LeaveTrigger);
            return _waitPromiseService.Run(3.3f, "soundhound.coroutines");
        }

        public void SetAnimatorTrigger(string trigger)
        {
            _animator.SetTrigger(trigger);
        }

        public void SetAsIntroBlurt()
        {
            // Unity's Destroy takes effect at the end of the frame. Afterwards the rigidbody
            // compares equal to null, so SetRigidBodyEnabled skips it.
            UnityEngine.Object.Destroy(_rigidbody);
            UnityEngine.Object.Destroy(Transform.GetComponent<Collider>());
        }

        public void SetMaterial(Material material)
        {
            foreach (var renderer in _skinnedMeshRenderers)
            {
                renderer.material = material;
            }
        }

        public void SetParent(Transform parent)
        {
            Transform.SetParent(parent);
        }

        /// <summary>
        /// With toTrack false the controllers change, but the stored preference behind
        /// AreIdleBreaksEnabled does not.
        /// </summary>
        private void SetRandomAnimationsEnabled(bool toEnable, bool toTrack = true)
        {
            if (toTrack)
            {
                _areIdleBreaksEnabled = toEnable;
            }

            // RandomAnimationControllers must be assigned first; iterating a null list throws.
            foreach (var controller in RandomAnimationControllers)
            {
                controller.IsEnabled = toEnable;
            }
        }
    }
}
