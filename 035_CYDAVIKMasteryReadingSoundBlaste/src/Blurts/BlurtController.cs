/*
 * Drives one blurt by forwarding most calls to its view and animator, and by owning helper
 * controllers built in OnReady: a draggable, a shadow, a walker, randomized idle animations and a
 * look-at target. OnReady must run before any member that uses those helpers, such as
 * IsDraggableEnabled, WalkToTarget, LookAt or SetAsIntroBlurt. Model state changes and drags are
 * re-raised as this controller's own StateChanged and Dragged events. WalkToTarget returns a
 * promise that the walker's completion callback resolves, after it stops the step sound and
 * restores the rigidbody state. JumpToShelf is a coroutine that waits for physics to settle before
 * tweening into a free shelf slot.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Interfaces;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Blurts
{
    internal class BlurtController : Controller<IBlurtModel, IBlurtView>, IBlurtController
    {
        [Inject] private IDraggableFactory _draggableFactory;
        [Inject] private IShadowFactory _shadowFactory;
        [Inject] private IWalkerFactory _walkerFactory;
        [Inject] private IRandomizedAnimationFactory _randomizedAnimationFactory;
        [Inject] private ILookAtTargetFactory _lookAtFactory;
        [Inject] private ILookAtService _lookAtService;
        [Inject] private IReadingActivityService _readingActivityService;
        [Inject] private IGameAudioService GameAudioService;
        [Inject] private IGameCoroutineService _gameCoroutineService;

        /// <summary>
        /// Zero-based slot index; besides driving the animator float it scales the entry-sound
        /// delay in RoundEntry.
        /// </summary>
        private int _slotOccupied;
        private Vector3 _domeCenter;
        private IDraggableController _draggable;
        private IWalkerController _walker;
        private ILookAtTargetController _lookAtTargetController;
        /// <summary>
        /// Kept here rather than read back from the view, because SetAnimatorLinkPosition mirrors
        /// link positions against it.
        /// </summary>
        private int _celebrationGroupSize;

        public int SlotOccupied
        {
            get { return _slotOccupied; }
            set
            {
                _slotOccupied = value;
                // The int is passed as the animator float, so slot 2 sets LinkPositionKey to 2.0.
                View.Animator.SetFloat(Model.ViewData.LinkPositionKey, _slotOccupied);
            }
        }

        public Vector3 DomeCenter
        {
            get { return _domeCenter; }
            set { _domeCenter = value; }
        }

        public void SetColliderEnabled(bool enabled)
        {
            View.SetColliderEnabled(enabled);
        }

        public void SetTempFloat(float value)
        {
            // Writes the same animator float as SlotOccupied but leaves _slotOccupied unchanged,
            // so RoundEntry still uses the stored slot.
            View.Animator.SetFloat(Model.ViewData.LinkPositionKey, value);
        }

        public void OutOfHatch()
        {
            View.OutOfHatch();
        }

        public void SetAsCubbyBlurt(bool isCubbyBlurt)
        {
            View.SetAsCubbyBlurt(isCubbyBlurt);
        }

        public IGameWorldController WorldController { get; set; }
        public bool AcceptingInput { get; set; }

        public bool IsDraggableEnabled
        {
            // Reads the draggable created in OnReady; before OnReady _draggable is null.
            get { return _draggable.IsEnabled; }
            set { _draggable.IsEnabled = value; }
        }

        public void SetToAcceptInput(bool acceptingInput)
        {
            AcceptingInput = acceptingInput;
        }

        public void NormalJump(bool isJumping)
        {
            View.NormalJump(isJumping);
        }


        public void Transition()
        {
            // The variation comes from TransitionVariation, so set that first.
            View.Transition(TransitionVariation);
        }

        public bool IsRigidBodyEnabled
        {
            // Write-only; passes true as the second argument, whereas WalkToTarget passes false
            // when it disables the body.
            set { View.SetRigidBodyEnabled(value, true); }
        }

        public Vector3 RootPosition
        {
            get { return View.RootPosition; }
            set { View.RootPosition = value; }
        }

        public Vector3 CenterPosition
        {
            get { return View.CenterPosition; }
        }

        public Transform Transform
        {
            get { return View.Transform; }
        }

        public int TransitionVariation { get; set; }

        public string SoundId { get; set; }
        public string ElongatedSoundId { get; set; }
        public string ObjectName { get; set; }

        public void RoundEntry()
        {
            View.RoundEntry();
            // Each slot waits 0.33 s longer and formats its one-based number into the sound key:
            // slot 2 plays the key built with 3 after 0.66 s, and slot 0 plays with no delay.
            _gameCoroutineService.Run(PlaySoundAfterDelay(string.Format(WorldController.Settings.BlurtEmoteKeys.WeeFormat, _slotOccupied + 1), (0.33f) * _slotOccupied));
        }

        private IEnumerator<float> PlaySoundAfterDelay(string soundId, float delay)
        {
            // Runs through the game coroutine service, so the sound plays only once the wait
            // yields back.
            yield return _gameCoroutineService.WaitForSeconds(delay);
            GameAudioService.Play(soundId);
        }

        public string Phoneme { get; set; }

        public int AnimatorLinkPosition
        {
            get { return View.AnimatorLinkPosition; }
            // The getter returns the view's stored value, which is the mirrored position, so
            // reading after a set gives the set value only where the two coincide.
            set { SetAnimatorLinkPosition(value); }
        }

        public int CelebrationGroupSize
        {
            get { return _celebrationGroupSize; }
            // Goes through SetCelebrationGroupSize so the animator version parameter stays in step
            // with the size.
            set { SetCelebrationGroupSize(value);}
        }

        public BlurtState State
        {
            get { return Model.BlurtState; }
            set { Model.BlurtState = value; }
        }

        public bool AreIdleBreaksEnabled
        {
            get { return View.AreIdleBreaksEnabled; }
            set { View.AreIdleBreaksEnabled = value; }
        }

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check even
        /// with no subscribers.
        /// </summary>
        public event DraggableEventHandler Dragged = (x, y) => { };

        public event BlurtStateChangedHandler StateChanged = (x, y) => { };

        public int HomeSlot { get; set; }
        public override void OnReady()
        {
            base.OnReady();

            // The draggable is attached to the view's game object and its drags are forwarded
            // through OnDragged.
            _draggable = _draggableFactory.CreateDefault(View.GameObject);
            _draggable.Dragged += OnDragged;

            SetShadow(new ShadowModel(Model.ViewData.ShadowViewData));

            // The walker uses the default maximum speed and the same animator path as the
            // randomized animations.
            IWalkerModel walkerModel = new WalkerModel(WalkerController.DefaultMaxSpeed, null, Model.ViewData.AnimatorPath);
            _walker = _walkerFactory.Create(View.GameObject, walkerModel);

            // Subscribing here means state changes made before OnReady are not re-raised by this
            // controller.
            Model.StateChanged += OnStateChanged;

            // Sets the default group of three, which makes the animator version parameter 0.
            CelebrationGroupSize = 3;

            var randomAnimationControllers = _randomizedAnimationFactory.Create(View.GameObject, Model.ViewData.AnimatorPath);
            View.RandomAnimationControllers = randomAnimationControllers;
            View.AreIdleBreaksEnabled = true;


            _lookAtTargetController = _lookAtFactory.Create(View.GameObject);
            // Starts disabled; LookAt enables it only when given a target.
            _lookAtTargetController.IsEnabled = false;

        }

        public void LookAt(Transform transform)
        {
            // A null target disables the look-at controller and removes it from the service; a
            // non-null one is set as the target before the controller is enabled and registered.
            if (transform == null)
            {
                _lookAtTargetController.IsEnabled = false;
                _lookAtService.RemoveViewer(_lookAtTargetController);
            }
            else
            {
                _lookAtTargetController.TargetTransform = transform;
                _lookAtTargetController.IsEnabled = true;
                _lookAtService.AddViewer(_lookAtTargetController);
            }
        }

        private void SetShadow(ShadowModel shadowModel)
        {
            var go = View.ShadowOwnerTransform.gameObject;
            // The shadow is created on the view's shadow-owner object rather than the blurt root,
            // and the view keeps its controller.
            var shadowController = _shadowFactory.Create(go, shadowModel, true);
            shadowController.IsEnabled = true;
            View.Shadow = shadowController;
        }

        public void SetActive(bool isActive)
        {
            View.SetActive(isActive);
        }

        public void Destroy()
        {
            if (View != null)
            {
                if (View.Shadow != null && View.Shadow.View != null)
                {
                    if (View.Shadow.View.ShadowTransform != null)
                    {
                        GameObject shadowObject = View.Shadow.View.ShadowTransform.gameObject;
                        MonoBehaviour.Destroy(View.GameObject);
                        MonoBehaviour.Destroy(shadowObject);
                    }
                }
            }
        }

        public bool IsActive()
        {
            // The game object is checked first, so a destroyed object reports inactive before the
            // view is asked.
            return View.GameObject != null && View.IsActive();
        }

        public IPromise PlayExpression(BlurtExpression expression)
        {
            return View.PlayExpression(expression, Phoneme);
        }

        private void OnStateChanged(object sender, BlurtStateChangedArgs args)
        {
            // Re-raises with the model as sender, unlike Dragged, which sends this controller.
            StateChanged(sender, args);
        }
        
        private void OnDragged(object sender, DraggableEventArgs args)
        {
            // A drag stops any walk in progress before listeners hear about it.
            _walker.Stop();
            Dragged(this, args);
        }

        public IPromise PlayLinkAnimation(bool toLink)
        {
            return View.PlayLinkAnimation(toLink);
        }

        private void SetAnimatorLinkPosition(int value)
        {
            // Mirrors the position within the group: with a group size of 3, value 0 becomes 2, 1
            // stays 1 and 2 becomes 0.
            var position = _celebrationGroupSize - 1 - value;
            View.AnimatorLinkPosition = position;
        }

        private void SetCelebrationGroupSize(int value)
        {
            // Size 3 gives parameter 0, size 2 gives 1 and size 1 gives 2.
            View.AnimatorVersionParam = 3 - value;
            _celebrationGroupSize = value;
        }
        
        public IPromise WalkToTarget(Vector3 target, bool shouldUseSafePhysicsSurface = true)
        {
            // Stopping first lets a new walk replace one already running.
            _walker.Stop();
            _walker.ShouldUsePhysicsSafeTarget = shouldUseSafePhysicsSurface;
            _walker.TargetPosition = target;

            var walkPromise = new Promises.V1.Core.Promise();

            // Physics is off for the walk; OnWalkCompleted restores
            // View.LastTrackedRigidBodyEnabledState afterwards.
            View.SetRigidBodyEnabled(false, false);
            // Each call subscribes a new handler that captures its own promise, and the listeners
            // are reset before that subscription.
            _walker.ResetWalkCompletedListeners();
            _walker.WalkCompleted += (x, y) => { OnWalkCompleted(walkPromise); };
            // The step sound starts here and is stopped in OnWalkCompleted.
            GameAudioService.Play(WorldController.Settings.SfxKeys.BlurtStep);

            _walker.Start(false);

            return walkPromise;
        }

        public IPromise JumpToTarget(Vector3 target, float jumpStrength, float jumpDuration)
        {
            return View.JumpToPosition(target, jumpStrength, jumpDuration);
        }

        public void OnWalkCompleted(Promises.V1.Interfaces.IPromise walkPromise)
        {
            // The promise is resolved last, after the sound is stopped and the rigidbody state
            // restored.
            GameAudioService.Stop(WorldController.Settings.SfxKeys.BlurtStep, true);
            IsRigidBodyEnabled = View.LastTrackedRigidBodyEnabledState;
            walkPromise.Resolve();
        }

        public IPromise RotateToValue(Quaternion finalRotation, float duration)
        {
            return View.RotateToValue(finalRotation, duration);
        }

        public IPromise PlayPhonemeAnimation()
        {
            return View.PlayPhonemeAnimation(SoundId);
        }

        public IPromise PlayUnison()
        {
            // Both view calls start at once; the result combines their promises through
            // PromiseUtilities.All.
            return PromiseUtilities.All(View.PlayUnison(), View.PlayPhonemeAnimation(SoundId));
        }

        public void SetParent(Transform parent)
        {
            View.SetParent(parent);
        }

        public void SetAnimatorTrigger(string trigger)
        {
            View.SetAnimatorTrigger(trigger);
        }

        public void SetSoundRoundTrigger(SoundRoundTriggers soundRoundTrigger)
        {
            View.SetSoundRoundTrigger(soundRoundTrigger);
        }

        public void SetAnimatorBool(string flag, bool turnOn)
        {
            View.SetAnimatorBool(flag, turnOn);
        }

        public void SetAsIntroBlurt()
        {
            // Intro blurts stop forwarding drags and turn dragging off before the view switches
            // mode.
            _draggable.Dragged -= OnDragged;
            _draggable.IsEnabled = false;
            View.SetAsIntroBlurt();
        }

        public void SetMaterial(Material material)
        {
            View.SetMaterial(material);
        }

        public void ForceDesyncAnimator()
        {
            View.ForceDesyncAnimator();
        }

        public void PlayReset()
        {
            View.PlayReset();
        }

        public void PlayWAHopOff(bool fromBox, bool correctAnswer)
        {
            View.PlayWAHopOff(fromBox, correctAnswer);
        }

        public IEnumerator<float> JumpToShelf()
        {
            // Polls every half second until the rigidbody sleeps, so the blurt has settled before
            // any jump.
            while (!View.RigidBody.IsSleeping())
            {
                yield return _gameCoroutineService.WaitForSeconds(0.5f);
            }

            Transform slotToTweenTo = null;
            // Then asks the boom box each frame for a free shelf slot; the loop ends once a slot
            // is found or the rigidbody turns kinematic, and keeps polling while no slot is free.
            while (!View.RigidBody.isKinematic && slotToTweenTo == null)
            {
                slotToTweenTo = WorldController.BoomBox.GetEmptyShelfSlotTransform(this);

                if (slotToTweenTo != null)
                {
                    // DOTween jump to the slot's world position with height 0.04, one hop and one
                    // second; parenting waits for completion.
                    View.Transform
                        .DOJump(slotToTweenTo.position, 0.04f, 1, 1f)
                        .OnComplete(() =>
                        {
                            TweenCompletionParentToSlot(slotToTweenTo);
                        });
                    // The jump animation is switched on for the tween and off again in
                    // TweenCompletionParentToSlot.
                    NormalJump(true);
                }
                yield return 0; // Wait until next frame
            }
        }

        private void TweenCompletionParentToSlot(Transform slot)
        {
            // Keeping world position while reparenting, then zeroing the local position, snaps the
            // blurt onto the slot's origin.
            Transform.SetParent(slot, true);
            Transform.localPosition = Vector3.zero;
            NormalJump(false);
        }
    }
}
