/*
 * Controls a single character object. Init wires up its dragging, shadow, walker, Animator, random
 * idle animations and look-at target, and the other members act on those parts. Most actions fire
 * an Animator trigger or parameter and return a promise from the wait service for a fixed time, or
 * one resolved when a DOTween tween or the walker finishes. Rigidbody physics is switched through
 * isKinematic, with a tracked state kept apart, so a walk can turn physics off for a while and
 * restore the requested state when it ends. Init must run before any member that uses the
 * Animator, the setup data, the draggable or the walker.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.Shared.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Blurts
{
    public class Blurt : MonoBehaviour, IBlurt
    {
        #region Fields and Properties

        [Inject] private IWaitPromiseService _waitPromiseService;
        [Inject] private IDraggableFactory _draggableFactory;
        [Inject] private IShadowFactory _shadowFactory;
        [Inject] private IWalkerFactory _walkerFactory;
        [Inject("Blurt")] private IRandomizedAnimationFactory _randomizedAnimationFactory;
        [Inject("Blurt")] private ILookAtTargetFactory _lookAtFactory;
        [Inject] private ILookAtService _lookAtService;

        /// <summary>
        /// Holds the state last requested by callers. Untracked changes, such as the one made by
        /// WalkToTarget, leave it alone so it can be restored later.
        /// </summary>
        public bool LastTrackedRigidBodyEnabledState { get; private set; }

        private Rigidbody _rigidbody;
        protected IDraggableController Draggable;
        private IWalkerController _walker;
        private ILookAtTargetController _lookAtTargetController;
        private int _celebrationGroupSize;
        private int _animatorLinkPosition;
        private int _animatorVersionParam;
        private bool _areIdleBreaksEnabled;
        private Tween _rotateTween;
        private Tween _jumpTween;
        private IAnimatedTextureController _animatedTextureController;
        private BlurtSetupData _data;

        public List<IRandomAnimationController> RandomAnimationControllers { get; set; }
        public IShadowController Shadow { get; set; }
        public Transform ShadowOwnerTransform { get; private set; }
        public Material Material { get; private set; }
        public GameObject GameObject => gameObject;
        public Transform Transform => transform;

        public bool IsDraggableEnabled
        {
            get => Draggable.IsEnabled;
            set => Draggable.IsEnabled = value;
        }

        public bool IsRigidBodyEnabled
        {
            get => LastTrackedRigidBodyEnabledState;
            set => SetRigidBodyEnabled(value);
        }

        public Vector3 RootPosition
        {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>
        /// The offset is added in world space and is not rotated with the object.
        /// </summary>
        public Vector3 CenterPosition => transform.position + _data.CenterOffsetFromRoot;

        public int CelebrationGroupSize
        {
            get => _celebrationGroupSize;
            set => SetCelebrationGroupSize(value);
        }

        /// <summary>
        /// Looked up from SoundId on each read, through the phoneme data passed to Init.
        /// </summary>
        public string Text => PhonemeTextData.GetTextFromPhoneme(SoundId);
        public string SoundId { get; set; }

        /// <summary>
        /// The Animator stores this as a float parameter, and the field keeps the int for reads.
        /// </summary>
        public int AnimatorLinkPosition
        {
            get => _animatorLinkPosition;
            set
            {
                Animator.SetFloat(_data.LinkPositionKey, value);
                _animatorLinkPosition = value;
            }
        }

        public int AnimatorVersionParam
        {
            get => _animatorVersionParam;
            set
            {
                Animator.SetFloat(_data.VersionParam, value);
                _animatorVersionParam = value;
            }
        }

        /// <summary>
        /// Setting this enables or disables every random animation controller and records the
        /// value.
        /// </summary>
        public bool AreIdleBreaksEnabled
        {
            get => _areIdleBreaksEnabled;
            set => SetRandomAnimationsEnabled(value);
        }

        protected Animator Animator { get; private set; }
        protected PhonemeToTextData PhonemeTextData { get; set; }
        protected BlendData PhonemeBlendData { get; set; }

        #endregion

        #region Event handling

        public event DraggableEventHandler Dragged;

        #endregion

        #region Custom Methods

        public virtual void Init(
            BlurtSetupData data,
            PhonemeToTextData phonemeToTextData,
            BlendData phonemeBlendData,
            string blurtGameData)
        {
            // An empty handler lets OnDragged invoke the event without a null check; it also
            // discards any handler added before Init.
            Dragged = delegate { };
            // May be null, in which case SetRigidBodyEnabled skips the physics change.
            _rigidbody = GetComponent<Rigidbody>();

            _data = data;
            PhonemeTextData = phonemeToTextData;
            PhonemeBlendData = phonemeBlendData;
            Draggable = _draggableFactory.CreateDefault(gameObject);
            Draggable.Dragged += OnDragged;

            ShadowOwnerTransform = transform.GetChild(data.ShadowOwnerPath, true);
            SetShadow(new ShadowModel(_data.ShadowViewData));

            var model = new WalkerModel(0, null, _data.AnimatorPath);
            _walker = _walkerFactory.Create(gameObject, model);

            Animator = transform.GetOrAddComponentInChild<Animator>(_data.AnimatorPath);

            List<IRandomAnimationController> randomAnimationControllers
                = _randomizedAnimationFactory.Create(gameObject, _data.AnimatorPath);
            RandomAnimationControllers = randomAnimationControllers;
            // Must come after the assignment above, because the setter loops over
            // RandomAnimationControllers.
            AreIdleBreaksEnabled = true;
            _lookAtTargetController = _lookAtFactory.Create(gameObject);
            _lookAtTargetController.Init(transform);
            // Look-at stays off until LookAt is given a target.
            _lookAtTargetController.IsEnabled = false;
        }

        /// <summary>
        /// Run is called at once, so the controller should already have its setup data, as
        /// AnimatedTextureFactory.Create provides.
        /// </summary>
        public void SetAnimatedTextureController(IAnimatedTextureController animatedTextureController)
        {
            _animatedTextureController = animatedTextureController;
            _animatedTextureController.Run();
        }

        public void SetRigidBodyEnabled(bool toEnable, bool toTrack = true)
        {
            // A kinematic rigidbody ignores physics forces, so enabling physics means clearing
            // isKinematic.
            if (_rigidbody != null)
                _rigidbody.isKinematic = !toEnable;
            if (toTrack)
                LastTrackedRigidBodyEnabledState = toEnable;
        }

        /// <summary>
        /// A null target turns look-at off and removes the viewer from the service; otherwise the
        /// target is set and the viewer is added.
        /// </summary>
        public void LookAt(Transform transform)
        {
            if (transform == null)
            {
                _lookAtTargetController.IsEnabled = false;
                _lookAtService.RemoveViewer(_lookAtTargetController);
                return;
            }

            _lookAtTargetController.TargetTransform = transform;
            _lookAtTargetController.IsEnabled = true;
            _lookAtService.AddViewer(_lookAtTargetController);
        }

        private void SetShadow(ShadowModel shadowModel)
        {
            GameObject gameObject = ShadowOwnerTransform.gameObject;
            IShadowController newShadow = _shadowFactory.Create(gameObject, shadowModel, true);
            newShadow.IsEnabled = true;
            Shadow = newShadow;
        }

        public IPromise PlayExpression(string expressionTrigger, float waitTime = 0)
        {
            Animator.SetTrigger(expressionTrigger);
            // The returned promise is tied to waitTime, not to the length of the animation.
            return _waitPromiseService.Run(waitTime);
        }

        protected virtual void OnDragged(object sender, DraggableEventArgs args)
        {
            // Stops any walk in progress before forwarding the event with this blurt as the
            // sender.
            _walker.Stop();
            Dragged.Invoke(this, args);
        }

        private void SetCelebrationGroupSize(int value)
        {
            // The version parameter counts down as the group grows: a group of 2 gives 1, and a
            // group of 3 gives 0.
            AnimatorVersionParam = 3 - value;
            _celebrationGroupSize = value;
        }

        public IPromise PlayLinkAnimation(bool toLink)
        {
            Animator.SetTrigger(toLink ? _data.LinkUpTrigger : _data.UnlinkTrigger);
            return _waitPromiseService.Run(0.5f);
        }

        private void SetAnimatorLinkPosition(int value)
        {
            // Mirrors a position within the group: with a group size of 3, position 0 maps to 2
            // and position 2 maps to 0.
            int returnvalue = _celebrationGroupSize - 1 - value;
            AnimatorLinkPosition = returnvalue;
        }

        public IPromise WalkToTarget(Vector3 target, bool shouldUseSafePhysicsSurface = true)
        {
            _walker.Stop();
            _walker.ShouldUsePhysicsSafeTarget = shouldUseSafePhysicsSurface;
            _walker.TargetPosition = target;
            IPromise walkPromise = new Promise();
            // Physics is switched off without tracking, so OnWalkCompleted can restore the state
            // callers last asked for.
            SetRigidBodyEnabled(false, toTrack: false);

            // Listeners from earlier walks are reset before this walk's completion handler is
            // added.
            _walker.ResetWalkCompletedListeners();
            _walker.WalkCompleted += (_, __) => OnWalkCompleted(walkPromise);
            _walker.Start(false);

            return walkPromise;
        }

        public IPromise JumpToPosition(Vector3 position, float jumpPower, float jumpDuration)
        {
            IPromise tweenCompleted = new Promise();

            // A jump that is still running is killed before a new one starts, so two jump tweens
            // never move the transform at once.
            if (_jumpTween != null)
            {
                _jumpTween.Kill();
            }

            // Makes one jump of the given height over jumpDuration seconds, easing out cubically.
            _jumpTween = transform.DOJump(position, jumpPower, 1, jumpDuration).SetEase(Ease.OutCubic);
            _jumpTween.OnComplete(() => OnTweenComplete(tweenCompleted));

            // Cancelling the promise stops the tween and fails the promise instead of resolving
            // it.
            tweenCompleted.CancelRequested += (sender, e) =>
            {
                _jumpTween.Kill();
                tweenCompleted.Fail(new System.Exception());
            };

            return tweenCompleted;
        }

        private void OnTweenComplete(IPromise promise)
        {
            promise.Resolve();
        }

        public void OnWalkCompleted(IPromise walkPromise)
        {
            // Restores the tracked physics state that WalkToTarget bypassed, then resolves.
            IsRigidBodyEnabled = LastTrackedRigidBodyEnabledState;
            walkPromise.Resolve();
        }

        public IPromise RotateToValue(Quaternion finalRotation, float duration)
        {
            IPromise tweenCompleted = new Promise();
            // As with jumping, a rotation still in progress is replaced by the new one.
            if (_rotateTween != null)
            {
                _rotateTween.Kill();
            }

            _rotateTween = transform.DORotateQuaternion(finalRotation, duration)
                .OnComplete(() => OnTweenComplete(tweenCompleted));

            return tweenCompleted;
        }
        public IPromise PlayUnison()
        {
            // Combines the unison trigger and the phoneme animation for SoundId through
            // PromiseUtilities.All; both triggers are set within this call.
            return PromiseUtilities.All(PlayUnisonAnim(), PlayPhonemeAnimation(SoundId));
        }

        public IPromise PlayUnisonAnim()
        {
            Animator.SetTrigger(_data.UnisonTrigger);
            return _waitPromiseService.Run(1f);
        }

        public IPromise PlayPhonemeAnimation(string phoneme)
        {
            var blendPositionValue = PhonemeBlendData.GetPhonemeBlendValue(phoneme);
            // The blend value comes from the BlendData passed to Init and is written in the same
            // call as the trigger.
            Animator.SetFloat(_data.PhonemeParam, blendPositionValue);
            Animator.SetTrigger(_data.PhonemeTrigger);
            return _waitPromiseService.Run(0.5f);
        }

        public void SetAnimatorTrigger(string trigger)
        {
            Animator.SetTrigger(trigger);
        }

        public void SetAnimatorBool(string boolean, bool turnOn)
        {
            Animator.SetBool(boolean, turnOn);
        }

        public void SetMaterial(Material material)
        {
            Material = material;
            // Assigns the material to the Renderer on each child that GetChildren returns under
            // the skinned mesh parent, and the Material property records it for reads.
            Transform skinnedMeshParent = transform.GetChild(_data.SkinnedMeshParentPath, true);
            foreach (Transform mesh in skinnedMeshParent.GetChildren())
            {
                var meshRenderer = mesh.GetComponent<Renderer>();

                meshRenderer.material = material;
            }
        }

        private void SetRandomAnimationsEnabled(bool toEnable, bool toTrack = true)
        {
            // With toTrack false, the controllers change but the value reported by
            // AreIdleBreaksEnabled does not.
            if (toTrack)
                _areIdleBreaksEnabled = toEnable;

            foreach (IRandomAnimationController controller in RandomAnimationControllers)
            {
                controller.IsEnabled = toEnable;
            }
        }
        public void ForceDesyncAnimator()
        {
            // Pausing for a random wait from MathUtilities.GetRandom(0, 1.5f) and then restoring
            // the cached speed shifts this Animator's playback relative to others started at the
            // same moment.
            float cachedAnimatorSpeed = Animator.speed;
            Animator.speed = 0;

            _waitPromiseService.Run(MathUtilities.GetRandom(0, 1.5f)).Then(() =>
            {
                Animator.speed = cachedAnimatorSpeed;
            });
        }

        #endregion
    }
}
