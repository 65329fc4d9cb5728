/*
 * Drives one blurt character's Unity presentation from its model, turning model state changes and
 * game requests into Animator parameters, physics, shadow and active flags, and DOTween moves.
 * OnReady must run first, because it caches the view data, game object, animator, collider and
 * skinned renderers that almost every other member reads, and it subscribes OnStateChanged to the
 * model. Shadow and RandomAnimationControllers are assigned from outside and must be set before
 * any state change arrives. Timed actions return promises, either from the wait service or from
 * tween completion, so callers can chain on a fixed wait or on the end of a move.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameData;
using CYDAVIK.Mastery.Reading.Utilities;
using DG.Tweening;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Blurts
{
    /// <summary>
    /// Every animator parameter name it uses, except the transition integer, comes from the
    /// BlurtViewData taken from the model.
    /// </summary>
    internal class BlurtView : View<IBlurtModel>, IBlurtView
    {
        [Inject]
        private IWaitPromiseService _waitPromiseService;
        [Inject]
        private IContainer _container;
        [Inject]
        private IGameDataService _gameDataService;
        [Inject]
        private IAnimatedTextureFactory _animatedTextureFactory;

        /// <summary>
        /// Filled by reference injection; SetAsIntroBlurt destroys it, which is why
        /// SetRigidBodyEnabled checks it for null.
        /// </summary>
        [InjectReference]
        private Rigidbody _rigidbody;
        public Rigidbody RigidBody
        {
            get { return _rigidbody; }
        }

        [InjectReference]
        public Transform Transform { get; private set; }

        /// <summary>
        /// Toggled together with visibility in SetActive and in every state of OnStateChanged, so
        /// it must be assigned before either runs.
        /// </summary>
        public IShadowController Shadow { get; set; }
        /// <summary>
        /// SetRandomAnimationsEnabled gives each controller the same enabled flag; the list must
        /// not be null when a state change arrives or AreIdleBreaksEnabled is set.
        /// </summary>
        public List<IRandomAnimationController> RandomAnimationControllers { get; set; }

        private BlurtViewData _data;
        private Animator _animator;
        public Animator Animator
        {
            get { return _animator; }
        }

        public GameObject GameObject { get; private set; }

        /// <summary>
        /// Maps the enum to the trigger name stored in the view data and fires it.
        /// </summary>
        public void SetSoundRoundTrigger(SoundRoundTriggers soundRoundTrigger)
        {
            _animator.SetTrigger(GetSoundRoundTriggerString(soundRoundTrigger));
        }

        private string GetSoundRoundTriggerString(SoundRoundTriggers trigger)
        {
            switch (trigger)
            {
                case SoundRoundTriggers.SoundRoundCardOnTrigger:
                    return _data.SoundRoundCardOnTrigger;
                case SoundRoundTriggers.SoundRoundSmileTrigger:
                    return _data.SoundRoundSmileTrigger;
                case SoundRoundTriggers.SoundRoundJumpLeftTrigger:
                    return _data.SoundRoundJumpLeftTrigger;
                case SoundRoundTriggers.SoundRoundLeanBackTrigger:
                    return _data.SoundRoundLeanBackTrigger;
                case SoundRoundTriggers.SoundRoundHappyJumpTrigger:
                    return _data.SoundRoundHappyJumpTrigger;
                case SoundRoundTriggers.SoundRoundJumpForwardTrigger:
                    return _data.SoundRoundJumpForwardTrigger;
                case SoundRoundTriggers.SoundRoundLittleDanceTrigger:
                    return _data.SoundRoundLittleDanceTrigger;
                case SoundRoundTriggers.SoundRoundIdleTrigger:
                    return _data.SoundRoundIdleTrigger;
                default:
                    return "";
            }
        }

        public Vector3 RootPosition
        {
            get { return Transform.position; }
            set { Transform.position = value; }
        }

        /// <summary>
        /// Random.Range with int bounds excludes the maximum, so adding one gives 1 to
        /// RoundEntryTotalAnims; with 3 the index is 1, 2 or 3, and it fills the {0} placeholder of
        /// the format.
        /// </summary>
        public void RoundEntry()
        {
            var random = UnityEngine.Random.Range(0, _data.RoundEntryTotalAnims) + 1;
            _animator.SetTrigger(string.Format(_data.RoundEntryTriggerFormat, random));
        }

        public bool IsActive()
        {
            return GameObject.activeInHierarchy;
        }

        /// <summary>
        /// Only sets the in-hatch bool; leaving the hatch is a separate trigger fired by
        /// OutOfHatch.
        /// </summary>
        public void SetAsCubbyBlurt(bool isCubbyBlurt)
        {
            _animator.SetBool(_data.InHatchFlag, isCubbyBlurt);
        }

        public void OutOfHatch()
        {
            _animator.SetTrigger(_data.OutOfHatchTrigger);
        }

        /// <summary>
        /// The offset is added in world space, so the root's rotation does not change it.
        /// </summary>
        public Vector3 CenterPosition
        {
            get { return Transform.position + _data.CenterOffsetFromRoot; }
        }

        /// <summary>
        /// Starting a jump goes through PlayExpression, which clears the disappointed flag and
        /// fires the jump trigger; stopping only clears JumpingFlag and fires no trigger.
        /// </summary>
        public void NormalJump(bool isJumping)
        {
            if (isJumping)
            {
                PlayExpression(BlurtExpression.NormalJump, "");
            } 
            else
            {
                _animator.SetBool(_data.JumpingFlag, false);
            }
        }

        public Transform ShadowOwnerTransform { get; private set; }

        /// <summary>
        /// The getter returns this cached value, while the setter writes it to the animator as a
        /// float; setting 2 writes 2.0.
        /// </summary>
        private int _animatorLinkPosition;
        public int AnimatorLinkPosition
        {
            get { return _animatorLinkPosition; }
            set
            {
                _animator.SetFloat(_data.LinkPositionKey, value);
                _animatorLinkPosition = value;
            }
        }

        /// <summary>
        /// The integer is set before the trigger so it is already in place when the animator
        /// evaluates the transition that the trigger starts.
        /// </summary>
        public void Transition(int variation)
        {
            _animator.SetInteger("RoundOutInt", variation);
            _animator.SetTrigger(_data.TransitionTrigger);
        }

        private int _animatorVersionParam;
        public int AnimatorVersionParam
        {
            get { return _animatorVersionParam; }
            set
            {
                _animator.SetFloat(_data.VersionParam, value);
                _animatorVersionParam = value;
            }
        }

        /// <summary>
        /// Holds the stored idle-break preference that the Idle state re-applies; the setter goes
        /// through SetRandomAnimationsEnabled with tracking on, which records the value and applies
        /// it.
        /// </summary>
        private bool _areIdleBreaksEnabled;
        public bool AreIdleBreaksEnabled
        {
            get { return _areIdleBreaksEnabled; }
            set { SetRandomAnimationsEnabled(value); }
        }

        /// <summary>
        /// Assigns rather than combines flags, so any other constraints on the body are replaced
        /// and only Z position stays locked.
        /// </summary>
        private void FreezeZPosition()
        {
            _rigidbody.constraints = RigidbodyConstraints.FreezePositionZ;
        }

        /// <summary>
        /// Kept so a running jump or rotation can be killed before a new one of the same kind
        /// starts.
        /// </summary>
        private Tween _jumpTween;
        private Tween _rotateTween;

        /// <summary>
        /// The last value passed to SetRigidBodyEnabled with toTrack true; untracked calls change
        /// physics without updating it.
        /// </summary>
        public bool LastTrackedRigidBodyEnabledState { get; private set; }

        private IAnimatedTextureController _animatedTextureController;

        private Collider _myCollider;

        public override void OnReady()
        {
            base.OnReady();
            // Cached first because every later step reads paths and setup data from it.
            _data = Model.ViewData;
            GameObject = Transform.gameObject;
            Model.StateChanged += OnStateChanged;
            _myCollider = Transform.GetComponent<Collider>();

            // The null guard creates and starts the texture controller only once, even if OnReady
            // runs again.
            if (_animatedTextureController == null)
            {
                _animatedTextureController = _animatedTextureFactory.Create(Transform.gameObject, _data.AnimatedTextureSetupData);
                _animatedTextureController.Run();
            }

            _animator = Transform.GetOrAddComponentInChild<Animator>(_data.AnimatorPath);
            var skinnedRenderersParent = Transform.GetChild(_data.SkinnedMeshParentPath);
            var skinnedRenderers = skinnedRenderersParent.GetChildren();
            // Sized to the direct children of the skinned mesh parent, with entry i taken from
            // child i; each child is expected to carry a Renderer.
            _skinnedMeshRenderers = new Renderer[skinnedRenderers.Length];

            for (var i = 0; i < _skinnedMeshRenderers.Length; i++)
            {
                _skinnedMeshRenderers[i] = skinnedRenderers[i].GetComponent<Renderer>();
            }

            ShadowOwnerTransform = Transform.GetChild(_data.ShadowOwnerPath);
            FreezeZPosition();
        }

        /// <summary>
        /// Pausing for a random 0 to 1.5 seconds shifts this animator's playback against others
        /// started at the same moment; the old speed is cached so it is restored exactly, even if
        /// it was not 1.
        /// </summary>
        public void ForceDesyncAnimator()
        {
            if(GameObject == null) return;

            var cachedAnimatorSpeed = _animator.speed;
            _animator.speed = 0f;
            _waitPromiseService.Run(MathUtilities.GetRandom(0f, 1.5f)).Then(() =>
            {
                // A destroyed Unity object compares equal to null, so this skips restoring speed
                // on a blurt destroyed during the wait.
                if(GameObject != null) _animator.speed = cachedAnimatorSpeed;
            });
        }

        /// <summary>
        /// Unlike OnStateChanged, this leaves physics, idle breaks and the carried flag untouched.
        /// </summary>
        public void SetActive(bool isActive)
        {
            Shadow.IsEnabled = isActive;
            GameObject.SetActive(isActive);
        }

        /// <summary>
        /// Enabled means non-kinematic, so forces and gravity move the body; disabled makes it
        /// kinematic.
        /// </summary>
        public void SetRigidBodyEnabled(bool toEnable, bool toTrack = true)
        {
            if (_rigidbody != null) _rigidbody.isKinematic = !toEnable;
            if(toTrack) LastTrackedRigidBodyEnabledState = toEnable;
        }

        /// <summary>
        /// Each state sets visibility, shadow, idle breaks, physics and the carried flag, except
        /// Celebrating, which leaves the carried flag as it was and fires the celebrate trigger.
        /// DomeIdle turns idle breaks off with tracking, which clears the stored preference. Held,
        /// Placed, Finished and Celebrating turn them off without tracking, so Idle can restore the
        /// preference later. An undefined state throws ArgumentException.
        /// </summary>
        private void OnStateChanged(object sender, BlurtStateChangedArgs args)
        {
            switch (args.State)
            {
                case BlurtState.DomeIdle:
                    GameObject.SetActive(true);
                    Shadow.IsEnabled = false;
                    SetRandomAnimationsEnabled(false);
                    SetRigidBodyEnabled(false);
                    SetIsCarried(false);

                    break;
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
                    SetRandomAnimationsEnabled(false, false);
                    SetRigidBodyEnabled(false);
                    SetIsCarried(true);
                    break;

                case BlurtState.Placed:
                    GameObject.SetActive(true);
                    Shadow.IsEnabled = true;
                    SetRandomAnimationsEnabled(false, false);
                    SetRigidBodyEnabled(false);
                    SetIsCarried(false);
                    break;

                case BlurtState.Finished:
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
                    _animator.SetTrigger(_data.CelebrateTrigger);
                    break;

                default:
                    throw new ArgumentException("args.State " + args.State + " is not defined.");
            }
        }

        /// <summary>
        /// When the model reports Finished it returns before touching the animator; the bool
        /// follows the carried state, but the trigger fires only when carrying starts.
        /// </summary>
        private void SetIsCarried(bool isCarried)
        {
            if (Model.BlurtState == BlurtState.Finished) return;

            _animator.SetBool(_data.IsBeingCarriedFlag, isCarried);
            if (isCarried)
            {
                _animator.SetTrigger(_data.CarryTrigger);
            }
        }

        /// <summary>
        /// Any expression other than Disappointed clears the disappointed bool first, so that pose
        /// does not linger. The returned promise is a fixed wait, not the end of the animation;
        /// Excited, for example, resolves after 1.5 s. Unmatched values fire the reset trigger and
        /// return an already resolved promise.
        /// </summary>
        public IPromise PlayExpression(BlurtExpression expression, string phonemeToPlay="")
        {
            if (expression != BlurtExpression.Disappointed)
            {
                _animator.SetBool(_data.DisappointedFlag, false);
            }

            IPromise animationTimer;
            switch (expression)
            {
                case BlurtExpression.Attraction:
                    _animator.SetTrigger(_data.AttractTrigger);
                    animationTimer = _waitPromiseService.Run(.5f);
                    break;

                case BlurtExpression.Excited:
                    _animator.SetTrigger(_data.ExcitedTrigger);
                    animationTimer = _waitPromiseService.Run(1.5f);
                    break;

                case BlurtExpression.Surprised:
                    _animator.SetTrigger(_data.SurprisedTrigger);
                    animationTimer = _waitPromiseService.Run(1.5f);
                    break;

                case BlurtExpression.Disappointed:
                    _animator.SetBool(_data.DisappointedFlag, true);
                    _animator.SetTrigger(_data.DisappointedTrigger);
                    animationTimer = _waitPromiseService.Run(1f);
                    break;

                case BlurtExpression.Aghast:
                    _animator.SetTrigger(_data.AghastTrigger);
                    animationTimer = _waitPromiseService.Run(1f);
                    break;

                case BlurtExpression.NormalJump:
                    _animator.SetBool(_data.JumpingFlag, true);
                    _animator.SetTrigger(_data.NormalJumpTrigger);
                    animationTimer = _waitPromiseService.Run(.25f);
                    break;

                case BlurtExpression.ElongatedJump:
                    _animator.SetTrigger(_data.ElongatedJumpTrigger);
                    animationTimer = _waitPromiseService.Run(1.5f);
                    break;

                // The 0.5 s promise from PlayPhonemeAnimation is dropped; the caller gets this 1 s
                // wait instead.
                case BlurtExpression.PhonemeJump:
                    PlayPhonemeAnimation(phonemeToPlay);
                    animationTimer = _waitPromiseService.Run(1f);
                    break;
                case BlurtExpression.Celebration:
                    _animator.SetTrigger(_data.CelebrateTrigger);
                    animationTimer = _waitPromiseService.Run(1f);
                    break;
                default:
                    _animator.SetTrigger(_data.ResetTrigger);
                    animationTimer = Promise.Resolved();
                    break;
            }

            return animationTimer; 
        }

        public IPromise PlayPhonemeAnimation(string phoneme)
        {
            // The blend value for the phoneme is written before the triggers, so the float is
            // already set when they fire.
            var phonemeBlend = _gameDataService.GetPhonemeBlendValue(phoneme);
            _animator.SetFloat(_data.PhonemeParam, phonemeBlend);
            _animator.SetTrigger(_data.PhonemeTrigger);
            _animator.SetTrigger(_data.TappedTrigger);
            return _waitPromiseService.Run(.5f);
        }

        public IPromise PlayLinkAnimation(bool toLink)
        {
            // The bool keeps the linked state while the trigger plays the change; both directions
            // return the same 0.5 s wait.
            _animator.SetBool(_data.IsLinkedToggle, toLink);
            _animator.SetTrigger(toLink ? _data.LinkUpTrigger : _data.UnlinkTrigger);
            return _waitPromiseService.Run(.5f);
        }

        public IPromise JumpToPosition(Vector3 position, float jumpPower, float jumpDuration)
        {
            var tweenCompleted = new Promise();

            // DOTween's Kill does not run OnComplete for the killed tween, so the promise from an
            // interrupted jump stays pending.
            if (_jumpTween != null) _jumpTween.Kill();
            _jumpTween = Transform.DOJump(position, jumpPower, 1, jumpDuration);
            // The vertical displacement is measured from the current position before the tween has
            // moved the transform.
            SetJumpEase(_jumpTween, (position - Transform.position).y);
            _jumpTween.OnComplete(() =>
            {
                OnTweenComplete(tweenCompleted);
            });

            return tweenCompleted;
        }

        /// <summary>
        /// A vertical difference under 0.005 units counts as flat and uses the model's jump curve;
        /// a target 0.003 higher gets that curve, and one 0.5 lower gets OutCubic.
        /// </summary>
        private void SetJumpEase(Tween jumpTween, float verticalDisplacement)
        {
            if (Mathf.Abs(verticalDisplacement) < .005f)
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
            var tweenCompleted = new Promise();

            // Same rule as the jump: a replaced rotation is killed and its promise is left
            // unresolved.
            if (_rotateTween != null) _rotateTween.Kill();
            _rotateTween = Transform.DORotateQuaternion(finalRotation, duration)
                .OnComplete(()=> { OnTweenComplete(tweenCompleted);});

            return tweenCompleted;
        }

        private void OnTweenComplete(IPromise promise)
        {
            promise.Resolve();
        }

        public IPromise PlayUnison()
        {
            _animator.SetTrigger(_data.UnisonTrigger);
            return _waitPromiseService.Run(1f);
        }

        public void SetAnimatorTrigger(string trigger)
        {
            _animator.SetTrigger(trigger);
        }

        public void SetAnimatorBool(string flag, bool turnOn)
        {
            _animator.SetBool(flag, turnOn);
        }

        /// <summary>
        /// After this the rigidbody is gone, and SetRigidBodyEnabled skips it through its null
        /// check.
        /// </summary>
        public void SetAsIntroBlurt()
        {
            GameObject.Destroy(_rigidbody);
        }

        public void SetColliderEnabled(bool enabled)
        {
            _myCollider.enabled = enabled;
        }

        /// <summary>
        /// Filled in OnReady in the same order as the children of the skinned mesh parent.
        /// </summary>
        private Renderer[] _skinnedMeshRenderers;

        /// <summary>
        /// Every cached renderer gets the same material.
        /// </summary>
        public void SetMaterial(Material material)
        {
            foreach (var skinnedRenderer in _skinnedMeshRenderers)
            {
                skinnedRenderer.material = material;
            }
        }

        public void SetParent(Transform parent)
        {
            Transform.SetParent(parent);
        }

        /// <summary>
        /// With toTrack false the flag is applied but not recorded, so the remembered preference
        /// survives temporary disables.
        /// </summary>
        private void SetRandomAnimationsEnabled(bool toEnable, bool toTrack=true)
        {
            if(toTrack) _areIdleBreaksEnabled = toEnable;
            foreach (var rac in RandomAnimationControllers) rac.IsEnabled = toEnable;
        }

        public void PlayReset()
        {
           _animator.SetTrigger(_data.ResetTrigger);
        }

        /// <summary>
        /// fromBox takes precedence; correctAnswer is only consulted for a hop off the shelf.
        /// </summary>
        public void PlayWAHopOff(bool fromBox, bool correctAnswer)
        {
            if(fromBox)
            {
                _animator.SetTrigger(_data.HopOffBoxTrigger);
            }
            else if(correctAnswer)
            {
                _animator.SetTrigger(_data.HopOffShelfCorrectTrigger);
            }
            else
            {
                _animator.SetTrigger(_data.HopOffShelfSadTrigger);
            }
        }
    }
}
