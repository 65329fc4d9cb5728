/*
 * Controls one blurt, a slime character in the pinball game. It passes most animation, audio,
 * material and visibility calls to its view, and keeps its own word, slot, target and home
 * bookkeeping. After injection, OnReady builds the helper controllers the rest of the class uses:
 * draggable, shadow, walker, random idle animations and look-at. Members that touch those helpers
 * must therefore run after OnReady. Scripted moves are DOTween jumps whose promises resolve when
 * they land. Falling hands the blurt to physics, and a coroutine then waits for the rigid body to
 * sleep before jumping it to a free shelf.
 */
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.SlimeTime.GameWorld;
using CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine;
using CYDAVIK.Mastery.Reading.SlimeTime.PlayerData;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    /// <summary>
    /// The model holds BlurtState and ViewData, which carries the animator path, the shadow data
    /// and the link position key. The view owns the GameObject, animator, rigid body, collider and
    /// face.
    /// </summary>
    internal class BlurtController : Controller<IBlurtModel, IBlurtView>, IBlurtController
    {
        /// <summary>
        /// The constructor gives both events an empty handler, so OnDragged and OnStateChanged can
        /// call Invoke without a null check.
        /// </summary>
        public event DraggableEventHandler Dragged;
        public event BlurtStateChangedHandler StateChanged;


        /// <summary>
        /// These fields are filled through [Inject]. OnReady dereferences the factories, so
        /// injection must be complete before it runs.
        /// </summary>
        [Inject] private IDraggableFactory _draggableFactory;
        [Inject] private IShadowFactory _shadowFactory;
        [Inject] private IWalkerFactory _walkerFactory;
        [Inject] private IRandomizedAnimationFactory _randomizedAnimationFactory;
        [Inject] private ILookAtTargetFactory _lookAtFactory;
        [Inject] private ILookAtService _lookAtService;
        [Inject] private IReadingActivityService _readingActivityService;
        [Inject] private IGameAudioService GameAudioService;
        [Inject] private IGameCoroutineService GameCoroutineService;
        [Inject] private IWaitPromiseService _waitPromiseService;
        [Inject] private IPlayerDataService _playerDataService;

        /// <summary>
        /// Holds the handle of the latest FinishJump coroutine. Each scripted jump overwrites it.
        /// </summary>
        private ICoroutineHandle _jumpRoutine;
        /// <summary>
        /// Mirrors the animator float written under LinkPositionKey whenever SlotOccupied is set.
        /// </summary>
        private int _slotOccupied = 0;
        /// <summary>
        /// Only jumps started by JumpToPosition are stored here. The DOJumps in JumpToShelf,
        /// JumpToHomeLocator and JumpToSlimeSpot are not tracked, so JumpTweenActive does not see
        /// them.
        /// </summary>
        private Tween _jumpTween;
        private BlurtDropTarget _currentTarget;
        private BlurtDropTarget _previousTarget;

        private IDraggableController _draggable;
        private IWalkerController _walker;
        private ILookAtTargetController _lookAtTargetController;
        /// <summary>
        /// Set to 3 in OnReady. SetAnimatorLinkPosition reads it to mirror link positions.
        /// </summary>
        private int _celebrationGroupSize;

        public bool BlurtHasExited { get; set; }

        public BlurtDropTarget HomeDropZone { get; set; }

        public Transform FaceTransform { get { return View.FaceTransform; } }
        /// <summary>
        /// The setter keeps the field and the animator parameter in step. SetTempFloat writes the
        /// same parameter without touching the field, so after it the getter can return a stale
        /// value.
        /// </summary>
        public int SlotOccupied
        {
            get
            {
                return _slotOccupied;
            }
            set
            {
                _slotOccupied = value;
                View.Animator.SetFloat(Model.ViewData.LinkPositionKey, _slotOccupied);
            }
        }

        public void KillOnset()
        {
            View.KillOnset();
        }

        public bool TappedAtLeastOnce { get; set; }

        public void SetBlurtHidden(bool toHide)
        {
            // Clearing the look-at first takes the face controller out of the look-at service
            // before the object is hidden.
            ResetFace();
            View.SetActive(!toHide);
        }

        public void SetBlurtWord(string word)
        {
            // One word serves as both the audio id and the phoneme used by PlayExpression.
            SoundId = word;
            Phoneme = word;
        }

        public void SetupSlimeTexture(Texture slimeBitsTexture, Texture slimeTexture)
        {
            View.SetupSlimeTexture(slimeBitsTexture, slimeTexture);
        }

        public void StopSpeaking()
        {
            // The onset clip name and the full-word clip name are both built from SoundId with the
            // view's format strings. Stopping both covers whichever one PlayWord started.
            GameAudioService.Stop(string.Format(View.WordOnsetFormat, SoundId));
            GameAudioService.Stop(string.Format(View.WordFormat, SoundId));
        }

        public Animator GetAnimator
        {
            get { return View.Animator; }
        }

        public Transform HomeLocator { get; set; }
        public void SetTrigger(BlurtAnimationNames name)
        {
            View.SetTrigger(name);
        }

        public void SetBool(BlurtAnimationNames name, bool isOn)
        {
            View.SetBool(name, isOn);
        }

        public void SetFloat(BlurtAnimationNames name, float value)
        {
            View.SetFloat(name, value);
        }

        public void SetInt(BlurtAnimationNames name, int value)
        {
            View.SetInt(name, value);
        }

        public bool IsCurrentTag(BlurtAnimationNames tag, int layer = 1)
        {
            return View.IsCurrentTag(tag, layer);
        }

        public string GetBlurtAnimString(BlurtAnimationNames animName)
        {
            return View.GetBlurtAnimString(animName);
        }

        public bool OnlyAllowTapping { get; set; }
        public void EnableSlimeBits(bool toEnable)
        {
            View.EnableSlimeBits(toEnable);
        }

        public void EnableShakeParticles(bool toEnable)
        {
            View.EnableShakeParticles(toEnable);
        }

        public int HomeSlot { get; set; }
        public IPromise ReturnToStart()
        {
            // When the shelf jump lands, it re-enables the collider and resolves this promise.
            IPromise returnPromise = new Promise();

             if (JumpTweenActive)
             {
                 KillJumpTween();
             }

            // The search can return null when no shelf is free, so the code falls back to physics
            // below.
            BlurtDropTarget emptyShelf = WorldController.PinballMachine.FindEmptyShelf(this);
            // Blurts are placed at the drop target's parent position, not at the target's own
            // transform.
            Transform parentTransform = emptyShelf != null ? emptyShelf.transform.parent : null;
            if (parentTransform != null)
            {
                // A low arc (power 0.02) over 0.5 seconds.
                JumpToPosition(parentTransform.position, .02f, .5f)
                    .Then(() =>
                    {
                        SetColliderEnabled(true);
                        returnPromise.Resolve();
                    });
            }
            else
            {
                // DOKill stops every DOTween tween on the transform, including jumps not held in
                // _jumpTween.
                Transform.DOKill();
                // Reparenting to the world transform means the blurt no longer moves with the slot
                // it was sitting in.
                Transform.parent = WorldController.WorldControllerTransform;

                IsRigidBodyEnabled = true;
                SetColliderEnabled(true);
            }

            return returnPromise;
        }

        /// <summary>
        /// Detaches the blurt and hands it to physics, then starts JumpToShelf under the
        /// "SlimeTimeBlurtJump" tag to recover it once it has settled.
        /// </summary>
        public IPromise FallToGround()
        {
            var returnPromise = new Promise();

            if (JumpTweenActive)
            {
                KillJumpTween();
            }

            Transform.DOKill();
            Transform.parent = WorldController.WorldControllerTransform;

            IsRigidBodyEnabled = true;
            SetColliderEnabled(true);

            GameCoroutineService.Run(JumpToShelf(), "SlimeTimeBlurtJump");

            return returnPromise;
        }


        /// <summary>
        /// IsPlaying is false for a paused, completed or killed tween, and also when no jump was
        /// ever started.
        /// </summary>
        public bool JumpTweenActive => _jumpTween != null && _jumpTween.IsPlaying();

        public void KillJumpTween()
        {
            if (_jumpTween != null)
            {
                _jumpTween.Kill();
            }
        }

        public BlurtDropTarget[] Targets { get; set; }

        /// <summary>
        /// Starts a single-bounce jump and kills any previous tracked jump first. The returned
        /// promise resolves only from OnComplete. DOTween's Kill does not run OnComplete, so a jump
        /// that is killed or replaced leaves its promise unresolved.
        /// </summary>
        public IPromise JumpToPosition(Vector3 position,
            float jumpPower, float jumpDuration)
        {
            IPromise tweenCompleted = new Promise();

            if (_jumpTween != null)
            {
                _jumpTween.Kill();
            }

            _jumpTween = Transform.DOJump(position, jumpPower, 1, jumpDuration);

            // The displacement is target y minus current y. For example, a jump from y 1.0 to y
            // 1.3 passes 0.3.
            SetJumpEase(_jumpTween, position.y - Transform.position.y);

            _jumpTween.OnComplete(() => OnTweenComplete(tweenCompleted));

            return tweenCompleted;
        }

        /// <summary>
        /// The delayed overload runs a wait and then the jump in sequence.
        /// </summary>
        public IPromise JumpToPosition(Vector3 position,
            float jumpPower, float jumpDuration, float delay)
        {
            // The list holds factories rather than promises, so neither the jump nor its kill of
            // the previous tween begins until the delay has resolved.
            var promises = new List<System.Func<IPromise>>
            {
                () => _waitPromiseService.Run(delay),

                () => JumpToPosition(position, jumpPower, jumpDuration)
            };

            return PromiseUtilities.Sequence(promises);
        }

        /// <summary>
        /// The collider goes back on when the blurt lands. The movement sound plays with zero
        /// delay, and then callers waiting on the jump are released.
        /// </summary>
        private void OnTweenComplete(IPromise promise)
        {
            SetColliderEnabled(true);

            WorldController.SlimeTimeGameplayControllerBase.PlayDelayedSound(WorldController.SlimeTimeGameplayControllerBase.Settings.SfxKeys.Blurtmovement, 0);

            promise.Resolve();
        }

        private void SetJumpEase(Tween jumpTween, float verticalDisplacement)
        {
            // A jump counts as level when it moves less than 0.005 up or down.
            if (Mathf.Abs(verticalDisplacement) < 0.005f)
            {
                jumpTween.SetEase(Ease.OutCubic);
            }
            else
            {
                jumpTween.SetEase(Ease.OutCubic);
            }
        }

        public void SetTargets(params BlurtDropTarget[] targets)
        {
            Targets = targets;
        }

        /// <summary>
        /// Drops this blurt onto foundTarget. An empty target takes the blurt with a 0.0125-power,
        /// 0.5-second jump. An occupied target swaps: this blurt jumps in, and the occupant is
        /// removed and sent elsewhere over 0.75 seconds. In a level-two game, when the target is a
        /// main flipper and a trigger slot is free, the occupant goes to a trigger. Otherwise it
        /// goes to an empty shelf.
        /// </summary>
        public void HandleBlurtDrop(BlurtDropTarget foundTarget)
        {
            if (foundTarget.HasBlurt)
            {
                JumpToPosition(foundTarget.transform.parent.position, 0.0125f, 0.5f);

                // The occupant is captured before RemoveBlurt so that it can still be moved
                // afterwards.
                IBlurtController existingBlurt = foundTarget.GetBlurtInUse();
                foundTarget.RemoveBlurt(AnswerChangeEvent.EventType.PinballPayload, false, true);

                BlurtDropTarget newTarget;
                if (_playerDataService.IsLevelTwoGame &&
                    WorldController.PinballMachine.IsDropTargetAMainFlipperTarget(foundTarget) &&
                    WorldController.PinballMachine.IsThereATriggerSlotAvailable(foundTarget))
                {
                    newTarget = WorldController.PinballMachine.LevelTwoFindEmptyTrigger(existingBlurt, foundTarget);

                    existingBlurt.JumpToPosition(newTarget.transform.parent.position, 0.015f, .75f);
                    // Returning here skips the shelf search below, because the occupant has
                    // already been sent to a trigger.
                    foundTarget.AddBlurt(this, true);
                    return;
                }

                // Reached in a level-one game, on a target that is not a main flipper, or when no
                // trigger slot is free.
                newTarget = WorldController.PinballMachine.FindEmptyShelf(existingBlurt, false, foundTarget);


                // A swap from a shelf uses a low arc (0.015). A swap from any other target arcs
                // higher (0.05) to clear the table.
                if (WorldController.PinballMachine.IsDropTargetAShelfTarget(foundTarget))
                {
                    existingBlurt.JumpToPosition(newTarget.transform.parent.position, 0.015f, .75f);
                }
                else
                {
                    existingBlurt.JumpToPosition(newTarget.transform.parent.position, 0.05f, .75f);
                }

                // The new occupant is registered after the old one has been removed and told to
                // jump away.
                foundTarget.AddBlurt(this, true);
            }
            else
            {
                JumpToPosition(foundTarget.transform.parent.position, 0.0125f, 0.5f);

                foundTarget.AddBlurt(this, true);
            }
        }

        public void SetColliderEnabled(bool enabled)
        {
            View.SetColliderEnabled(enabled);
        }

        /// <summary>
        /// Writes the link-position parameter but leaves _slotOccupied unchanged.
        /// </summary>
        public void SetTempFloat(float value)
        {
            View.Animator.SetFloat(Model.ViewData.LinkPositionKey, value);
        }

        public BlurtDropTarget CurrentTarget
        {
            get { return _currentTarget; }
            // The previous target is only overwritten by a non-null current one. For example, A
            // then null then B leaves PreviousTarget as A and CurrentTarget as B.
            set
            {
                if (_currentTarget != null)
                {
                    _previousTarget = _currentTarget;
                }

                _currentTarget = value;
            }
        }
        public BlurtDropTarget PreviousTarget { get { return _previousTarget; } }

        public IGameWorldController WorldController { get; set; }

        public bool AcceptingInput { get; set; }

        /// <summary>
        /// _draggable is created in OnReady, so this property throws if it is used before then.
        /// </summary>
        public bool IsDraggableEnabled
        {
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
            View.Transition(TransitionVariation);
        }

        /// <summary>
        /// The property is write-only and passes true as the view's second flag. WalkToTarget
        /// passes false instead.
        /// </summary>
        public bool IsRigidBodyEnabled { set { View.SetRigidBodyEnabled(value, true); } }
        public Vector3 RootPosition
        {
            get { return View.RootPosition; }
            set { View.RootPosition = value; }
        }

        public Vector3 CenterPosition { get { return View.CenterPosition; } }
        public Transform Transform { get { return View.Transform; } }

        public int TransitionVariation { get; set; }
        public string SoundId { get; set; }
        public string ElongatedSoundId { get; set; }
        public string ObjectName { get; set; }
        public void RoundEntry()
        {
            View.RoundEntry();
        }

        /// <summary>
        /// Waits delay seconds on the game coroutine service, then plays soundId.
        /// </summary>
        private IEnumerator<float> PlaySoundAfterDelay(string soundId, float delay)
        {
            yield return GameCoroutineService.WaitForSeconds(delay);
            GameAudioService.Play(soundId);
        }

        public string Phoneme { get; set; }
        /// <summary>
        /// The setter stores a mirrored index, so the getter returns the view's value rather than
        /// the one passed in. With a group size of 3, 0 becomes 2, 1 stays 1, and 2 becomes 0.
        /// </summary>
        public int AnimatorLinkPosition
        {
            get { return View.AnimatorLinkPosition; }
            set { SetAnimatorLinkPosition(value); }
        }

        /// <summary>
        /// Set CelebrationGroupSize before AnimatorLinkPosition, because the mirroring reads the
        /// current group size.
        /// </summary>
        public int CelebrationGroupSize
        {
            get { return _celebrationGroupSize; }
            set { SetCelebrationGroupSize(value); }
        }

        /// <summary>
        /// Writing State goes to the model, whose StateChanged event is re-raised through
        /// OnStateChanged.
        /// </summary>
        public BlurtState State { get { return Model.BlurtState; } set { Model.BlurtState = value; } }

        public bool AreIdleBreaksEnabled
        {
            get { return View.AreIdleBreaksEnabled; }
            set { View.AreIdleBreaksEnabled = value; }
        }



        public BlurtController()
        {
            Dragged = (x, y) =>
            {
            };
            StateChanged = (x, y) =>
            {
            };
        }

        /// <summary>
        /// The order of steps matters here. The draggable must exist before its Dragged event is
        /// hooked. The group size is set through its property so that AnimatorVersionParam is
        /// written too. Idle breaks are enabled only after the random animation controllers are
        /// assigned. The look-at controller starts disabled until LookAt is given a target.
        /// </summary>
        public override void OnReady()
        {
            base.OnReady();

            _draggable = _draggableFactory.CreateDefault(View.GameObject);
            _draggable.Dragged += OnDragged;

            SetShadow(new ShadowModel(Model.ViewData.ShadowViewData));

            IWalkerModel walkerModel = new WalkerModel(0, null, Model.ViewData.AnimatorPath);
            _walker = _walkerFactory.Create(View.GameObject, walkerModel);

            Model.StateChanged += OnStateChanged;

            // Through SetCelebrationGroupSize this also sets AnimatorVersionParam to 3 - 3 = 0.
            CelebrationGroupSize = 3;

            List<IRandomAnimationController> animationControllers =
                _randomizedAnimationFactory.Create(View.GameObject, Model.ViewData.AnimatorPath);
            View.RandomAnimationControllers = animationControllers;
            View.AreIdleBreaksEnabled = true;

            _lookAtTargetController = _lookAtFactory.Create(View.GameObject);
            _lookAtTargetController.Init(View.GameObject.transform);
            _lookAtTargetController.IsEnabled = false;
        }
        /// <summary>
        /// Passing null clears the target, disables the controller and unregisters it from the
        /// look-at service. Passing a transform enables the look animation, sets the target and
        /// registers the controller again.
        /// </summary>
        public void LookAt(Transform transform)
        {
            if (transform == null)
            {
                _lookAtTargetController.TargetTransform = null;
                _lookAtTargetController.IsEnabled = false;
                _lookAtService.RemoveViewer(_lookAtTargetController);
                return;
            }

            _lookAtTargetController.View.EnableLookAnimation(true);
            _lookAtTargetController.TargetTransform = transform;

            _lookAtTargetController.IsEnabled = true;
            _lookAtService.AddViewer(_lookAtTargetController);
        }

        /// <summary>
        /// The face is driven by an explicit elapsed time from the caller.
        /// </summary>
        public void UpdateFace(float elapsedTime)
        {
            _lookAtTargetController.Update(elapsedTime);
        }

        public void ResetFace()
        {
            LookAt(null);
            View.ResetFace();
        }

        /// <summary>
        /// Creates the shadow on the view's shadow owner object and stores it on the view. Destroy
        /// later reads it back from there to remove the shadow's object.
        /// </summary>
        private void SetShadow(ShadowModel shadowModel)
        {
            GameObject shadowOwnerGameObject = View.ShadowOwnerTransform.gameObject;
            IShadowController shadowController =
                _shadowFactory.Create(shadowOwnerGameObject, shadowModel, true);

            shadowController.IsEnabled = true;
            View.Shadow = shadowController;
        }

        public void SetActive(bool isActive)
        {
            View.SetActive(isActive);
        }

        /// <summary>
        /// ResetFace runs first so the look-at service drops this viewer. The shadow's object is
        /// read before the blurt's GameObject is destroyed. Unity carries out Object.Destroy at the
        /// end of the frame.
        /// </summary>
        public void Destroy()
        {
            ResetFace();
            GameObject shadow = View.Shadow.View.ShadowTransform.gameObject;
            Object.Destroy(View.GameObject);
            Object.Destroy(shadow);
        }

        public bool IsActive()
        {
            // Unity's overloaded null check makes a destroyed GameObject read as inactive instead
            // of throwing.
            return View.GameObject != null && View.IsActive();
        }

        public IPromise PlayExpression(BlurtExpression expression)
        {
            // The look-at is cleared so the expression plays from a neutral face, using the
            // current Phoneme.
            ResetFace();
            IPromise promise = View.PlayExpression(expression, Phoneme);
            return promise;
        }

        private void OnStateChanged(object sender, BlurtStateChangedArgs args)
        {
            // The model's own sender is passed through unchanged.
            StateChanged.Invoke(sender, args);
        }

        private void OnDragged(object sender, DraggableEventArgs args)
        {
            // Any walk is stopped so the walker does not pull against the drag. The event is
            // re-raised with this controller as the sender.
            _walker.Stop();
            Dragged.Invoke(this, args);
        }

        public IPromise PlayLinkAnimation(bool toLink)
        {
            return View.PlayLinkAnimation(toLink);
        }

        public bool IsLinked()
        {
            return View.IsLinked();
        }
        private void SetAnimatorLinkPosition(int value)
        {
            // Mirrors the slot index inside the group. With a size of 3, position 0 maps to 2.
            int groupPosition = _celebrationGroupSize - 1 - value;
            View.AnimatorLinkPosition = groupPosition;
        }

        private void SetCelebrationGroupSize(int value)
        {
            // A group of 3 gives version 0, and a group of 2 gives version 1.
            View.AnimatorVersionParam = 3 - value;
            _celebrationGroupSize = value;
        }

        /// <summary>
        /// Stops any walk already running and turns the rigid body off for the walk. It then clears
        /// earlier completion listeners, so this walk's finish resolves only this call's promise.
        /// OnWalkCompleted restores the rigid body state the view last tracked.
        /// </summary>
        public IPromise WalkToTarget(Vector3 target, bool shouldUseSafePhysicsSurface = true)
        {
            _walker.Stop();
            _walker.ShouldUsePhysicsSafeTarget = shouldUseSafePhysicsSurface;
            _walker.TargetPosition = target;

            IPromise walkPromise = new Promise();

            View.SetRigidBodyEnabled(false, false);

            _walker.ResetWalkCompletedListeners();
            _walker.WalkCompleted += (x, y) => { OnWalkCompleted(walkPromise); };

            _walker.Start();

            return walkPromise;
        }

        /// <summary>
        /// This goes through the view, so neither _jumpTween nor KillJumpTween covers it.
        /// </summary>
        public IPromise JumpToTarget(Vector3 target, float jumpStrength, float jumpDuration)
        {
            return View.JumpToPosition(target, jumpStrength, jumpDuration);
        }

        public void OnWalkCompleted(IPromise walkPromise)
        {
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
            // Resolves once both the unison animation and the phoneme animation for SoundId have
            // finished.
            return PromiseUtilities.All(new IPromise[]
            {
                View.PlayUnison(),
                View.PlayPhonemeAnimation(SoundId)
            });
        }

        public void SetParent(Transform parent)
        {
            View.SetParent(parent);
        }

        public void SetAnimatorTrigger(string trigger)
        {
            View.SetAnimatorTrigger(trigger);
        }

        public void SetAnimatorBool(string flag, bool turnOn)
        {
            View.SetAnimatorBool(flag, turnOn);
        }

        /// <summary>
        /// Unhooking Dragged and disabling the draggable means an intro blurt never raises Dragged.
        /// </summary>
        public void SetAsIntroBlurt()
        {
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

        /// <summary>
        /// Checks every 0.5 seconds until the rigid body sleeps. Then, each frame, it looks for a
        /// free shelf while the body is not kinematic. Once one is found, physics and the collider
        /// are switched off and the blurt jumps there (power 0.07, 0.75 seconds). FinishJump ends
        /// the jump animation at 0.6 seconds, slightly before landing. The loop ends after that
        /// frame because a shelf is now set.
        /// </summary>
        public IEnumerator<float> JumpToShelf()
        {
            while (!View.RigidBody.IsSleeping())
            {
                yield return GameCoroutineService.WaitForSeconds(.5f);
            }

            BlurtDropTarget shelfToTweenTo = null;
            while (!View.RigidBody.isKinematic && shelfToTweenTo == null)
            {
                shelfToTweenTo = WorldController.PinballMachine.FindEmptyShelf(this);

                if (shelfToTweenTo != null)
                {
                    IsRigidBodyEnabled = false;
                    SetColliderEnabled(false);
                    Transform.rotation = Quaternion.identity;
                    // This tween is not stored in _jumpTween. Its completion re-enables the
                    // collider through Tweencompletionparenttoslot.
                    View.Transform.DOJump(shelfToTweenTo.transform.parent.position, .07f, 1, .75f).OnComplete(() => Tweencompletionparenttoslot());

                    _jumpRoutine = GameCoroutineService.Run(FinishJump(.6f));
                    NormalJump(true);

                }

                yield return 0;
            }
        }
        /// <summary>
        /// Frees the current target, clears whatever sits in HomeDropZone, and registers this blurt
        /// there before jumping to it. DOKill cancels any earlier tween so the two cannot fight.
        /// </summary>
        public void JumpToHomeLocator()
        {
                if  (CurrentTarget != null) //if Blurt is on a target
                {
                    CurrentTarget.RemoveBlurt(); //Remove it
                }

                HomeDropZone.RemoveBlurt();
                HomeDropZone.AddBlurt(this, false, false, true);

                Transform.rotation = Quaternion.identity;
                View.Transform.DOKill();
                View.Transform.DOJump(HomeDropZone.transform.parent.position, .03f, 1, .75f);

                _jumpRoutine = GameCoroutineService.Run(FinishJump(.6f));

                NormalJump(true);
        }
        /// <summary>
        /// CurrentTarget is dereferenced without a null check, so the blurt must be on a target
        /// when this is called. The slime trigger is emptied before this blurt is added to it.
        /// </summary>
        public void JumpToSlimeSpot()
        {
                CurrentTarget.RemoveBlurt();

                //Put Slime in Slime Slot
                var slimeSlot = WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger);
                slimeSlot.RemoveBlurt();
                slimeSlot.AddBlurt(this, false);


                Transform.rotation = Quaternion.identity;
                View.Transform.DOJump(slimeSlot.transform.parent.position, .03f, 1, .75f);

                _jumpRoutine = GameCoroutineService.Run(FinishJump(.6f));

                NormalJump(true);
        }

        private void Tweencompletionparenttoslot()
        {
            SetColliderEnabled(true);
        }

        /// <summary>
        /// Clears the jump animation after timeToWait, then plays the movement sound with zero
        /// delay.
        /// </summary>
        private IEnumerator<float> FinishJump(float timeToWait)
        {
            yield return GameCoroutineService.WaitForSeconds(timeToWait);
            NormalJump(false);
            WorldController.SlimeTimeGameplayControllerBase.PlayDelayedSound(WorldController.Settings.SfxKeys.Blurtmovement, 0);

        }

        /// <summary>
        /// Picks the onset or full-word clip name from SoundId. It asks the gameplay controller to
        /// play the clip and returns the float that PlayBlurtWord gives back.
        /// </summary>
        public float PlayWord(bool onset = false, bool withLink = false, bool wa = false)
        {
            var generalPayload = WorldController.SlimeTimeGameplayControllerBase.PlayBlurtWord(this, string.Format(onset ? View.WordOnsetFormat : View.WordFormat, SoundId), onset);
            return generalPayload;
        }
        public void PlayOnset()
        {
            // Unlike PlayWord, this goes straight to the view and does not go through the gameplay
            // controller.
            View.PlayOnset(SoundId);
        }
    }
}
