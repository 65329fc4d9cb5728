/*
 * Wraps one Blurt's model and view, and in OnReady builds its helpers (draggable, shadow, walker,
 * random idle animations and look-at target) from the view's game object and the model's view
 * data. Most members forward to the view or model. A few add logic: link positions are reversed
 * against the celebration group size, walking turns the rigid body off and restores the view's
 * last tracked state when the walk completes, and a drag stops the walker before Dragged is
 * re-raised. Model state changes come back out through StateChanged. OnReady must run before any
 * member that uses the draggable, walker or look-at target.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SFX;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts
{
    /// <summary>
    ///     A controller that represents gameplay interactions with the Blurts, and controls a single Blurt animation
    ///     model and view.
    /// </summary>
    internal class BlurtController : Controller<IBlurtModel, IBlurtView>, IBlurtController
    {
        /// <summary>
        /// Supplies the bounce sound key format read in OnBlurtWalk, so it must be set before the
        /// walker first reaches PostJump.
        /// </summary>
        public SFXKeys SFXKeys
        {
            get;
            set;
        }

        /// <summary>
        /// These injected factories are used only in OnReady, to build the helper controllers held
        /// below.
        /// </summary>
        [Inject] IDraggableFactory _draggableFactory;
        [Inject] Mastery.Reading.Shared.V1.Shadows.IShadowFactory _shadowFactory;
        [Inject] IWalkerFactory _walkerFactory;
        [Inject] IRandomizedAnimationFactory _randomizedAnimationFactory;

        /// <summary>
        /// Injected under the "Blurt" key, unlike the other unkeyed injections.
        /// </summary>
        [Inject("Blurt")] ILookAtTargetFactory _lookAtFactory;
        [Inject] ILookAtService _lookAtService;
        [Inject] IGameAudioService _gameAudioService;
        [Inject] IGameDataService _gameDataService;

        /// <summary>
        /// Both are created in OnReady; the members that use them fail if called earlier.
        /// </summary>
        IDraggableController _draggable;
        IWalkerController _walker;

        ILookAtTargetController _lookAtTargetController;

        /// <summary>
        /// Backs CelebrationGroupSize and is the base that SetAnimatorLinkPosition reverses link
        /// positions against.
        /// </summary>
        int _celebrationGroupSize;

        public event DraggableEventHandler Dragged;
        public event BlurtStateChangedHandler StateChanged;

        public BlurtController()
        {
            // Empty handlers let both events be raised without a null check.
            Dragged = (e, m) => { };
            StateChanged = (e, m) => { };
        }

        public bool IsDraggableEnabled
        {
            get => _draggable.IsEnabled;
            set => _draggable.IsEnabled = value;
        }

        public bool IsRigidBodyEnabled
        {
            // Write-only; it forwards with true as the second argument, while WalkToTarget calls
            // the view directly with false.
            set => View.SetRigidBodyEnabled(value, true);
        }

        public BoxCollider Collider { get; private set; }

        public Vector3 RootPosition
        {
            get => View.RootPosition;
            set => View.RootPosition = value;
        }

        public Vector3 CenterPosition => View.CenterPosition;

        public Transform Transform => View.Transform;

        public string SoundId
        {
            get => Model.SoundId;
            set => Model.SoundId = value;
        }

        public int AnimatorLinkPosition
        {
            get => View.AnimatorLinkPosition;
            // The setter stores a reversed value, so reading back differs from what was set: with
            // a group size of 3, setting 0 reads back as 2.
            set => SetAnimatorLinkPosition(value);
        }

        public int CelebrationGroupSize
        {
            get => _celebrationGroupSize;
            // Setting this also changes the view's animator version parameter.
            set => SetCelebrationGroupSize(value);
        }

        public BlurtState State
        {
            get => Model.BlurtState;
            set => Model.BlurtState = value;
        }

        public bool AreIdleBreaksEnabled
        {
            get => View.AreIdleBreaksEnabled;
            set => View.AreIdleBreaksEnabled = value;
        }

        public override void OnReady()
        {
            base.OnReady();

            _draggable = _draggableFactory.CreateDefault(View.GameObject);
            _draggable.Dragged += OnDragged;

            // GetComponent returns null when the root has no BoxCollider, leaving Collider null.
            Collider = Transform.GetComponent<BoxCollider>();

            SetShadow(new Shared.V1.Shadows.ShadowModel(Model.ViewData.ShadowViewData));

            var walkerModel = new WalkerModel(0f, null, Model.ViewData.AnimatorPath);
            _walker = _walkerFactory.Create(View.GameObject, walkerModel);
            _walker.StateUpdated += OnBlurtWalk;

            // Model changes are forwarded through OnStateChanged to this controller's own
            // StateChanged subscribers.
            Model.StateChanged += OnStateChanged;

            // Assigned through the property so the view's version parameter is set too, which
            // works out to 3 - 3 = 0; this must happen before any AnimatorLinkPosition assignment,
            // because the reversal reads the group size.
            CelebrationGroupSize = 3;

            // Setup random animation controllers
            var animationControllers = _randomizedAnimationFactory.Create(View.GameObject, Model.ViewData.AnimatorPath);
            View.RandomAnimationControllers = animationControllers;
            View.AreIdleBreaksEnabled = true;

            // Setup the blurt look at target
            _lookAtTargetController = _lookAtFactory.Create(View.GameObject);
            _lookAtTargetController.Init(View.Transform);
            _lookAtTargetController.IsEnabled = false;
        }

        public void LookAt(Transform transform)
        {
            // Passing null is how looking is stopped: the target is disabled and removed from the
            // service.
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

        void SetShadow(Mastery.Reading.Shared.V1.Shadows.ShadowModel shadowModel)
        {
            var shadowGameObject = View.ShadowOwnerTransform.gameObject;
            var shadowController = _shadowFactory.Create(shadowGameObject, shadowModel, true);

            shadowController.IsEnabled = true;
            View.Shadow = shadowController;
        }

        public void SetActive(bool isActive) => View.SetActive(isActive);

        public IPromise PlayExpression(BlurtExpression expression) => View.PlayExpression(expression);

        void OnBlurtWalk(object sender, WalkStateUpdatedArgs args)
        {
            // The sender is cast to WalkerController to read its walk state, and a sound plays
            // only in the PostJump state.
            if ((sender as WalkerController).WalkState == WalkState.PostJump)
            {
                // Random.Range with int arguments excludes the maximum, so the key is formatted
                // with a variant from 1 to 4.
                var key = string.Format(SFXKeys.BlurtBounceFormat, UnityEngine.Random.Range(1, 5));

                _gameAudioService.Play(key);
            }
        }

        void OnStateChanged(object sender, BlurtStateChangedArgs args) => StateChanged(sender, args);

        void OnDragged(object sender, DraggableEventArgs args)
        {
            // The walker stops first so the drag is not fought by an ongoing walk; the event goes
            // out with this controller as sender.
            _walker.Stop();
            Dragged(this, args);
        }

        public IPromise PlayLinkAnimation(bool toLink) => View.PlayLinkAnimation(toLink);

        private void SetAnimatorLinkPosition(int value)
        {
            // Worked example for a group size of 3: values 0, 1 and 2 become 2, 1 and 0.
            var reversedValue = _celebrationGroupSize - 1 - value;
            View.AnimatorLinkPosition = reversedValue;
        }

        private void SetCelebrationGroupSize(int value)
        {
            // A size of 3 gives 0 and a size of 2 gives 1.
            View.AnimatorVersionParam = 3 - value;
            _celebrationGroupSize = value;
        }

        public IPromise WalkToTarget(Vector3 target, bool shouldUseSafePhysicsSurface = true)
        {
            // Any current walk is stopped before the new target and surface option are applied.
            _walker.Stop();
            
            _walker.ShouldUsePhysicsSafeTarget = shouldUseSafePhysicsSurface;
            _walker.TargetPosition = target;
            
            IPromise walkPromise = new Promise();

            // The rigid body stays off for the walk; OnWalkCompleted restores it from the view's
            // last tracked state.
            View.SetRigidBodyEnabled(false, false);

            // Old completion listeners are cleared so that finishing this walk resolves only this
            // call's promise.
            _walker.ResetWalkCompletedListeners();
            _walker.WalkCompleted += (e, m) => OnWalkCompleted(walkPromise);
            _walker.Start(false);
            return walkPromise;
        }

        public IPromise JumpToTarget(Vector3 target, float jumpStrength, float jumpDuration) =>
            View.JumpToPosition(target, jumpStrength, jumpDuration);

        public void OnWalkCompleted(IPromise walkPromise)
        {
            // Goes through IsRigidBodyEnabled, so the restore passes true as the view's second
            // argument.
            IsRigidBodyEnabled = View.LastTrackedRigidBodyEnabledState;
            walkPromise.Resolve();
        }

        public IPromise RotateToValue(Quaternion finalRotation, float duration) => View.RotateToValue(finalRotation,
            duration);

        public IPromise PlayPhonemeAnimation() => View.PlayPhonemeAnimation(SoundId);

        public IPromise PlayElongatedSequence(string currentWord) => View.PlayElongatedSequence(currentWord);

        public IPromise MoveToDogsBack() => View.MoveToDogsBack();

        /// <summary>
        /// Combines the unison animation with a phoneme animation driven by the word's final blend
        /// value, and resolves when both finish.
        /// </summary>
        public IPromise PlayUnison(string word) =>
            PromiseUtilities.All(View.PlayUnison(),
                View.PlayPhonemeAnimation(_gameDataService.GetFinalWordPhonemeBlendValue(word)));

        public IPromise LeaveDogsBack(bool isSuccess, int version) => View.LeaveDogsBack(isSuccess, version);

        public void SetParent(Transform parent) => View.SetParent(parent);

        public void SetAnimatorTrigger(string trigger) => View.SetAnimatorTrigger(trigger);

        public void SetAsIntroBlurt() => View.SetAsIntroBlurt();

        public void SetMaterial(Material material) => View.SetMaterial(material);

        public void ForceDesyncAnimator() => View.ForceDesyncAnimator();
    }
}
