/*
 * Runs one level of a word-building game in which the player first feeds a bone to a dog and then
 * drags sound characters (blurts) into three goal boxes in the order of the word's sounds before
 * submitting. The base GameplayController calls the overridden hooks: level intro, round reset,
 * round intro, question, drag and state callbacks, pause and resume, inactivity and submit.
 * _currentBossPhase is the shared state that records what input is expected at each moment. It
 * decides which inactivity prompt plays, whether pause and resume touch the bones and whether the
 * timer restarts. A correct submit plays the Ca sequences and then the round outro. An incorrect
 * submit runs the Wa sequence, which escalates with the wrong-attempt count into forced
 * scaffolding that guides the player one box at a time. Each interaction and round boundary is
 * also logged as a learning-analytics event, with every sound id wrapped in slashes.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Dogs;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GoalBoxes;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.PlayerData;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Events;
using CYDAVIK.Promises.V1.Core.Exceptions;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.WordUnguided
{
    /// <summary>
    /// Specialises the generic controller with WordUnguidedGameplaySettings. The base class
    /// supplies the services used here (WorldController, ScoreService, InactivityService,
    /// GameAudioService, LearningAnalyticsService and others) and routes input events to the
    /// override methods.
    /// </summary>
    internal class WordUnguidedGameplayController : GameplayController<WordUnguidedGameplaySettings>
    {
        /// <summary>
        /// Step of the round that is waiting for player input. None means no input is expected; it
        /// is set while a bone is being consumed and right after submit. The value chooses the
        /// inactivity prompt and appears in the inactivity log name.
        /// </summary>
        private enum GameplayPhase
        {
            None,
            DragBone,
            DragBlurt,
            Submit,
            WA3
        }

        /// <summary>
        /// Read by OnInactiveThresholdReached, OnPause and OnResume, and written at the end of each
        /// intro, feedback and scaffolding sequence. It is changed only after the audio in those
        /// sequences has finished, so prompts match the current step.
        /// </summary>
        private GameplayPhase _currentBossPhase;
        /// <summary>
        /// Indices of the three goal boxes, used to pulse or burst every box at once. Set in
        /// ResetForLevel.
        /// </summary>
        private int[] _targetGoalIndices;
        /// <summary>
        /// Kept so that picking up a blurt can cancel a Wa feedback sequence that is still playing.
        /// </summary>
        private IPromise _waSequence;
        /// <summary>
        /// Kept so ClearInactivityVO can cancel a prompt that is still running when the player
        /// acts.
        /// </summary>
        private IPromise _inactivitySequence;
        /// <summary>
        /// Gate for PlayBlurtHelpingHandSequence: true starts the guiding movement and false hides
        /// the hand. It is cleared on blurt pickup and when the movement is cancelled.
        /// </summary>
        private bool _isBlurtHelpingHandShowing;
        /// <summary>
        /// Current helping-hand movement. Its CancelRequested is hooked to
        /// OnHelpingHandMovementCancelled, and Dispose unhooks it.
        /// </summary>
        private IPromise _blurtHelpingHandMovement;
        /// <summary>
        /// Set by PlayWa3Sequence and cleared in ResetForRound. While it is true, only the blurt
        /// being scaffolded is meant to be draggable, and drag release does not re-enable the
        /// others.
        /// </summary>
        private bool _isForcedScaffolding;
        /// <summary>
        /// Goal box currently being scaffolded. Every change is mirrored into
        /// ValidityStrategy.ForceScaffoldingIndex so placement validation follows the same box.
        /// </summary>
        private int _scaffoldingGoalIndex;
        /// <summary>
        /// Set when a long press happens while the helping hand is visible, and cleared once a
        /// blurt is placed. While it is set, the long-press phoneme callback replays the hand
        /// movement.
        /// </summary>
        private bool _guidedDrag;
        /// <summary>
        /// Promise from the long-press phoneme. PlayScaffoldingForSound waits on it as its first
        /// step, so scaffolding audio starts only after that phoneme chain settles.
        /// </summary>
        private IPromise _scaffoldingBlurtPhonemePlayed;
        /// <summary>
        /// Blurt that was lifted off a goal box at drag start, or null. On release it turns an Add
        /// answer-change into a Move, and if the blurt is not placed again it causes a Remove
        /// event.
        /// </summary>
        private IBlurtController _removedBlurt;
        /// <summary>
        /// True from a drag Start until its End. Tap handlers log a tap only when it is false, so
        /// the tap that ends a drag is not logged twice.
        /// </summary>
        private bool _isDragEvent;
        /// <summary>
        /// Drag start time and position, used for the duration in milliseconds and the origin
        /// recorded in DragEnd events.
        /// </summary>
        private DateTime _dragStartTime;
        private Vector2 _dragStartPosition;
        /// <summary>
        /// Round start event and time, filled in ResetForRound. PlayRoundOutroSequence copies the
        /// unit name, uuid and index from the event and then clears it, so the outro needs
        /// ResetForRound to have run for the same round.
        /// </summary>
        private RoundStartEvent _roundStartEvent;
        private DateTime _roundStartTime;

        /// <summary>
        /// Called as the first step of PlayLevelIntroSequence. It resolves the validity strategy
        /// and the score service from the container each level. ResetForRound and the drag handlers
        /// use both, so they must not run before this.
        /// </summary>
        protected override IPromise ResetForLevel()
        {
            base.ResetForLevel();

            _targetGoalIndices = new [] {0, 1, 2};
            // Idle interactions stay off until the blurts are on screen and the first instruction
            // has started.
            SetIdleInteractionsAllowed(false);
            ValidityStrategy = Container.Resolve<IValidityStrategy>();
            ScoreService = Container.Resolve<IScoreService>();
            ScoreService.ResetForLevel();
            return Promise.Resolved();
        }

        /// <summary>
        /// Runs the reset, shows the main area and starts the music loop. It then waits for all of
        /// three parallel tasks: the dog walk, two instruction clips played one after the other,
        /// and bone generation with one bone per round in the level. Finally it locks the submit
        /// button and the bones, so no input is possible until PlayRoundIntroSequence unlocks the
        /// bones.
        /// </summary>
        protected override IPromise PlayLevelIntroSequence()
        {
            return PromiseUtilities.Sequence(ResetForLevel,
                () =>
                {
                    LoadingScreenService.ShowScreen(false);
                    GameAudioService.Play(Settings.SFXKeys.MusicLoop);
                    WorldController.HelpingHand.Hide();
                    WorldController.ShowMainArea();
                    return Promise.Resolved();
                },
                () => PromiseUtilities.All(WorldController.WalkDogToRestPosition(),
                    PromiseUtilities.Sequence(() => GameAudioService.Play(Settings.InstructionVoKeys.ThisTimePutAll),
                        () => GameAudioService.Play(Settings.InstructionVoKeys.ReadyQuestion)),
                    WorldController.GenerateBones(PlayerDataService.RoundsCountInLevel)),
                () =>
                {
                    // Bones are generated draggable here, so they are disabled until the round
                    // intro sets the DragBone phase.
                    WorldController.SetSubmitButtonEnabled(false, true);
                    WorldController.SetAllBonesDraggableEnabled(false);
                    return Promise.Resolved();
                });
        }

        /// <summary>
        /// Idle interactions are disabled first so no prompt plays during the end screen. The
        /// celebration is populated only on success. The returned promise resolves immediately; it
        /// does not wait for EndGameAfterFiveSeconds.
        /// </summary>
        protected override IPromise PlayLevelOutroSequence(bool isSuccess)
        {
            SetIdleInteractionsAllowed(false);

            if (isSuccess)
            {
                WorldController.PopulateCelebrationSequence();
            }

            WorldController.ShowLevelEndArea();
            EndGameAfterFiveSeconds();
            return Promise.Resolved();
        }

        /// <summary>
        /// Three steps in order: base reset, per-round world and scoring setup, then the analytics
        /// start event. The setup step reads the current word, sprite, answer and options from
        /// PlayerDataService, so the base reset must already have advanced the round.
        /// </summary>
        protected override IPromise ResetForRound()
        {
            return PromiseUtilities.Sequence(base.ResetForRound,
                () =>
                {
                    // Clears any forced scaffolding left by the previous round's WA3. The index -1
                    // tells the strategy that no box is forced.
                    _isForcedScaffolding = false;
                    ValidityStrategy.ForceScaffoldingIndex = -1;
                    
                    WorldController.SetDogDividersVisibility(false);
                    WorldController.EnableSeekBar(false);
                    // The card is created hidden and shown by the dog. PlayQuestionSequence later
                    // reveals its sprite, and the Ca sequences reveal the rest.
                    WorldController.GenerateCard(PlayerDataService.CurrentWord, PlayerDataService.CurrentSprite);
                    WorldController.SetCardState(CardState.Hidden);
                    WorldController.MakeDogShowSpawnedCard();
                    WorldController.ShowMainArea();
                    // Needs ValidityStrategy from ResetForLevel. The answer set here is what
                    // IsAnswerCorrect and AreBlurtsReadyForSubmission check against.
                    ValidityStrategy.SetAnswer(PlayerDataService.CurrentAnswer);
                    ScoreService.ResetForRound();
                    
                    return Promise.Resolved();
                },
                () =>
                {
                    // Each round gets a fresh Guid as its uuid. The event and the start time are
                    // kept for PlayRoundOutroSequence.
                    var roundStart = new RoundStartEvent("gameplay_round", Guid.NewGuid().ToString(), PlayerDataService.CurrentRoundIndex);
                    _roundStartTime = DateTime.Now;
                    _roundStartEvent = roundStart;

                    // Each sound is wrapped in slashes for analytics, for example k becomes /k/.
                    // The same form is used for every sound id this class logs.
                    string[] answers = new string[PlayerDataService.CurrentAnswer.Length];
                    string[] options = new string[PlayerDataService.CurrentOptions.Length];
                    for (int i = 0; i < PlayerDataService.CurrentAnswer.Length; i++)
                    {
                        answers[i] = $"/{PlayerDataService.CurrentAnswer[i]}/";
                    }
                    for (int i = 0; i < PlayerDataService.CurrentOptions.Length; i++)
                    {
                        options[i] = $"/{PlayerDataService.CurrentOptions[i]}/";
                    }
                    roundStart.SetTargetValue(answers);
                    roundStart.SetPossibleChoices(options);
                    roundStart.AddField("target_word", PlayerDataService.CurrentWord);
                    
                    LearningAnalyticsService.AddAnalyticsEvent(roundStart);
                    
                    return Promise.Resolved();
                });
        }

        /// <summary>
        /// Plays the dog's jaw-release expression. When it finishes, the phase becomes DragBone,
        /// the inactivity timer restarts and the bones become draggable, so the feed-bone prompt
        /// can only fire after the animation.
        /// </summary>
        protected override IPromise PlayRoundIntroSequence()
        {
            var sequences = new List<Func<IPromise>>();
            
            sequences.Add(() => WorldController.MakeDogPlayExpression(DogExpression.ReleaseJaw));
            
            sequences.Add(() => {
                _currentBossPhase = GameplayPhase.DragBone;
                InactivityService.RestartTimer();
                WorldController.SetAllBonesDraggableEnabled(true);
                return Promise.Resolved();
            });
            
            return PromiseUtilities.Sequence(sequences);
        }

        /// <summary>
        /// Reveals the card sprite and spawns one blurt per option. The blurts stay non-draggable
        /// while walking in and become usable in OnBlurtsComeToRestNormal.
        /// </summary>
        protected override IPromise PlayQuestionSequence()
        {
            WorldController.SetCardState(CardState.SpriteVisible);
            
            var options = PlayerDataService.CurrentOptions;
            WorldController.GenerateBlurts(options, false);
            WorldController.SetAllBlurtsDraggableEnabled(false);
            
            return WorldController.WalkBlurtsToRestPositions(false).Chain(OnBlurtsComeToRestNormal);
        }

        /// <summary>
        /// Unlocks the blurts and idle interactions and pulses all three boxes. It then plays the
        /// instruction, the word, the attraction expression and the burst. The DragBlurt phase and
        /// timer restart come last, so the inactivity countdown starts only after the instructions
        /// end. PlayWa1Sequence repeats the same steps.
        /// </summary>
        private IPromise OnBlurtsComeToRestNormal()
        {
            return PromiseUtilities.Sequence(
                () => {
                    WorldController.SetAllBlurtsDraggableEnabled(true);
                    SetIdleInteractionsAllowed(true);
                    WorldController.PlayGoalVfx(_targetGoalIndices, GoalBoxVfxType.Pulse);
                    return GameAudioService.Play(Settings.InstructionVoKeys.DragSoundsInOrder);
                },
                () => {
                    // WordFormat is filled with the current word to build the narrator key. The
                    // inactivity prompt, the Wa sequences and ClearWAVO build the key the same
                    // way.
                    string wordVoKey = string.Format(Settings.NarratorVoKeys.WordFormat, PlayerDataService.CurrentWord);
                    return GameAudioService.Play(wordVoKey);
                },
                () => WorldController.MakeBlurtsPlayExpression(BlurtExpression.Attraction, true, true),
                () => WorldController.PlayGoalVfx(_targetGoalIndices, GoalBoxVfxType.Burst),
                () => {
                    _currentBossPhase = GameplayPhase.DragBlurt;
                    InactivityService.RestartTimer();
                    return Promise.Resolved();
                }
            );
        }

        /// <summary>
        /// Duration is the milliseconds since _roundStartTime. Score is 1 only for a perfect
        /// answer. Attempts is wrong attempts plus one, so two wrong submits followed by a correct
        /// one gives 3. UsedScaffolding is true if PlayWa3Sequence ran this round. Idle
        /// interactions are re-enabled only after the score data is populated.
        /// </summary>
        private IPromise PlayRoundOutroSequence()
        {
            var endEvent = new RoundEndEvent(
                (long)(DateTime.Now - _roundStartTime).TotalMilliseconds,
                ScoreService.IsPerfectAnswer() ? 1 : 0,
                unitName: _roundStartEvent.UnitName,
                unitUuid: _roundStartEvent.UnitUuid,
                unitSequenceIndex: _roundStartEvent.UnitSequenceIndex);
            _roundStartEvent = null;
            endEvent.SetUsedScaffolding(UsedScaffolding);
            endEvent.SetAttempts(ScoreService.RoundWrongAttemptsCount + 1);
            LearningAnalyticsService.AddAnalyticsEvent(endEvent);

            return ScoreService.PopulateEndActivityRoundData().Then(() => {
                SetIdleInteractionsAllowed(true);
                return Promise.Resolved();
            });
        }

        /// <summary>
        /// Handles pointer events for bones; senders that are not bones are ignored. Start picks
        /// the bone up under the pointer, Move marks it FeedReady while it projects on the dog's
        /// mouth, and End logs where it was released. Tap decides the outcome: feed the dog or
        /// return the bone to the pile.
        /// </summary>
        protected override void OnBoneDragged(object sender, DraggableEventArgs args)
        {
            var bone = sender as IBoneController;
            if (bone == null)
            {
                return;
            }

            switch (args.DragType)
            {
                case DraggableEventArgs.EventType.Start:
                    // Cancelling the timer and any running prompt keeps inactivity audio from
                    // playing while the player drags.
                    InactivityService.CancelTimer();
                    ClearInactivityVO();
                    GameAudioService.Play(Settings.SFXKeys.Pickup);
                    var mouse = (Vector2) Input.mousePosition;
                    // Snaps the bone to the pointer at once so it does not jump on the first Move.
                    WorldController.MoveBoneToScreenPosProjectedOnDefaultPlane(bone, mouse);
                    bone.State = BoneState.Held;
                    _dragStartTime = DateTime.Now;
                    _dragStartPosition = bone.Position;
                    LearningAnalyticsService.LogDragBegin(bone.Position, "bone", true);
                    _isDragEvent = true;
                    break;
                // Disabling all bones and then re-enabling this one leaves only the pressed bone
                // draggable. All bones become kinematic until the Tap branch turns that off.
                case DraggableEventArgs.EventType.LongPressed:
                    InactivityService.CancelTimer();
                    ClearInactivityVO();
                    WorldController.SetAllBonesDraggableEnabled(false);
                    WorldController.SetAllBonesKinematicEnabled(true);
                    bone.IsDraggableEnabled = true;
                    break;
                case DraggableEventArgs.EventType.Move:
                    WorldController.MoveBoneToScreenPosProjectedOnDefaultPlane(bone, Input.mousePosition);
                    // The state is recomputed on every Move. The bone counts as FeedReady only if
                    // the last Move before release was over the mouth.
                    bool isTriggeredFeedRelease = WorldController.IsBoneProjectedOnDogMouth(bone);
                    bone.State = isTriggeredFeedRelease ? BoneState.FeedReady : BoneState.Held;
                    break;
                case DraggableEventArgs.EventType.End:
                    var releaseTarget = "home";
                    // A bone already Consumed is also logged as released at the mouth.
                    if (bone.State == BoneState.FeedReady || bone.State == BoneState.Consumed)
                    {
                        releaseTarget = "hound_mouth";
                    }
                    var bonesDragEnd = new DragEndInteractionEvent(bone.Position, _dragStartPosition, "bone", (long)(DateTime.Now - _dragStartTime).TotalMilliseconds);
                    bonesDragEnd.SetDestinationObjectName(releaseTarget);
                    bonesDragEnd.SetDestinationEmpty(true);
                    LearningAnalyticsService.AddAnalyticsEvent(bonesDragEnd);
                    _isDragEvent = false;
                    break;
                
                // Outcome of a release. A FeedReady bone sets the phase to None, so no prompt
                // fires and pause ignores the bones, and the dog consumes it before OnBoneFedToDog
                // runs and the bone is marked Consumed. Any other bone locks all bones and walks
                // back to the pile. Its state becomes Idle at once, before the walk ends, and
                // OnBoneReturnedToPile runs when the walk ends.
                case DraggableEventArgs.EventType.Tap:
                    if (bone.State == BoneState.FeedReady)
                    {
                        _currentBossPhase = GameplayPhase.None;
                        
                        WorldController.ConsumeBoneInDogMouth(bone).Then(() => {
                            OnBoneFedToDog();
                            bone.State = BoneState.Consumed;
                        });
                    }
                    else
                    {
                        WorldController.SetAllBonesDraggableEnabled(false);
                        WorldController.ReturnBoneToSpawnRegion(bone).Chain(OnBoneReturnedToPile);
                        bone.State = BoneState.Idle;
                    }
                    // Ends the kinematic mode set by LongPressed for either outcome.
                    WorldController.SetAllBonesKinematicEnabled(false);
                    // A Tap that follows a drag has _isDragEvent false again after End. A tap is
                    // logged here only when the End branch has already cleared the flag or no drag
                    // occurred.
                    if (_isDragEvent == false)
                    {
                        LearningAnalyticsService.LogTap(bone.Position, bone.IsDraggableEnabled, "bone");
                    }
                    break;
                case DraggableEventArgs.EventType.Enter:
                case DraggableEventArgs.EventType.Exit:
                    break;
                default:
                    // Any drag type not listed throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Each bone that misses the mouth counts one wrong feed on the score service. Afterwards
        /// the bones are unlocked and the inactivity timer restarts.
        /// </summary>
        private IPromise OnBoneReturnedToPile()
        {
            ScoreService.AddWrongBoneFeed();
            InactivityService.RestartTimer();
            WorldController.SetAllBonesDraggableEnabled(true);
            return Promise.Resolved();
        }


        /// <summary>
        /// Handles pointer events for blurts; senders that are not blurts are ignored. Start lifts
        /// the blurt, possibly off a goal box. End places it at a goal or walks it home and updates
        /// the validity strategy, the submit button, the phase and scaffolding. Analytics events
        /// are logged throughout with names of the form blurt_N.
        /// </summary>
        protected override void OnBlurtDragged(object sender, DraggableEventArgs args)
        {
            var blurt = sender as IBlurtController;
            if (blurt == null)
            {
                return;
            }
            
            // The index is found by reference. The loop starts at 1 and the value defaults to 0,
            // so both the first blurt and a blurt that is not in the list get 0.
            int blurtIndex = 0;
            var blurts = WorldController.GetAllBlurts();
            for (int i = 1; i < blurts.Count; i++)
            {
                if (blurt == blurts[i])
                {
                    blurtIndex = i;
                    break;
                }
            }

            switch (args.DragType)
            {
                // Cancels prompts and the helping hand, makes every blurt look at the pressed one
                // and plays its phoneme jump. When the jump ends, a blurt that is no longer Held
                // stops the look-at and restarts the timer, and a guided drag replays the hand
                // toward the current scaffolding box. The promise then waits one more second and
                // is stored for PlayScaffoldingForSound.
                case DraggableEventArgs.EventType.LongPressed:
                    InactivityService.CancelTimer();
                    ClearInactivityVO();
                    WorldController.CancelHelpingHandMovement();
                    if (WorldController.HelpingHand.IsVisible)
                    {
                        _guidedDrag = true;
                    }
                    WorldController.SetBlurtsLookAtTarget(blurt);
                    _scaffoldingBlurtPhonemePlayed =
                        PlayIndividualPhoneme(blurt, BlurtExpression.PhonemeJump).Chain(() => {
                            if (blurt.State != BlurtState.Held) {
                                WorldController.SetBlurtsLookAtTarget(null, false);
                                InactivityService.RestartTimer();
                            }
                            if (_guidedDrag)
                            {                                
                                PlayBlurtHelpingHandSequence(blurt, _scaffoldingGoalIndex);
                            }
                            return WaitPromiseService.Run(1f, "soundhound.coroutines");
                        });

                    break;

                // Picking up a blurt cancels the helping hand, any Wa feedback sequence and its
                // voice-over. It locks every other blurt and marks this one Held. The submit
                // button is locked and the blurt's option is taken out of the validity strategy,
                // because lifting it changes the answer.
                case DraggableEventArgs.EventType.Start:
                    GameAudioService.Play(Settings.SFXKeys.Pickup);
                    _isBlurtHelpingHandShowing = false;
                    _blurtHelpingHandMovement?.RequestCancel();
                    WorldController.CancelHelpingHandMovement();
                    _waSequence?.RequestCancel();
                    ClearWAVO();
                    
                    WorldController.SetAllBlurtsDraggableEnabled(false);
                    blurt.IsDraggableEnabled = true;
                    blurt.AreIdleBreaksEnabled = true;
                    blurt.State = BlurtState.Held;
                    // The call returns true when the blurt was sitting on a goal. That is
                    // remembered so the release can be logged as a Move or a Remove.
                    if (WorldController.RemoveBlurtFromAnyGoal(blurt))
                    {
                        _removedBlurt = blurt;
                    }
                    else
                    {
                        _removedBlurt = null;
                    }

                    WorldController.SetSubmitButtonEnabled(false, true);
                    ValidityStrategy.TryRemoveOption(blurt.SoundId);
                    
                    _dragStartTime = DateTime.Now;
                    _dragStartPosition = blurt.View.CenterPosition;
                    var dragStart = new DragBeginInteractionEvent(blurt.View.CenterPosition, "blurt_" + blurtIndex, blurt.IsDraggableEnabled);
                    dragStart.SetObjectValue($"/{blurt.SoundId}/");
                    LearningAnalyticsService.AddAnalyticsEvent(dragStart);
                    _isDragEvent = true;
                    break;

                case DraggableEventArgs.EventType.Move:
                    WorldController.MoveBlurtToScreenPosProjectedOnDefaultPlane(blurt, Input.mousePosition);
                    break;

                case DraggableEventArgs.EventType.End:
                    var blurtReleaseTarget = "home";
                    bool isEmpty = true;
                    // Outside forced scaffolding all blurts are unlocked at release. During
                    // scaffolding they stay locked and only the target is re-enabled later.
                    if (!_isForcedScaffolding)
                    {
                        WorldController.SetAllBlurtsDraggableEnabled(true);
                    }
                    // Key tells whether the blurt was released over a goal box, and Value tells
                    // which box.
                    var blurtReleaseResult = WorldController.IsBlurtProjectedOnAnyGoalBox(blurt);
                    int goalIndex = blurtReleaseResult.Value;
                    if (blurtReleaseResult.Key)
                    {
                        // Check if valid force snap
                        var forceSnapResult = ValidityStrategy.ShouldForceSnapBlurtToGoal();
                        if (forceSnapResult.Key)
                        {
                            goalIndex = forceSnapResult.Value;
                            blurtReleaseTarget = "answer_box";
                        }
                        else
                        {
                            blurtReleaseTarget = "answer_box";
                        }
                        
                        // The box name gets a side prefix: 0 gives left_answer_box, 1 gives
                        // center_answer_box and 2 gives right_answer_box. Any other index keeps
                        // the plain name.
                        switch (goalIndex)
                        {
                            case 0:
                                blurtReleaseTarget = $"left_{blurtReleaseTarget}";
                                break;
                            case 1:
                                blurtReleaseTarget = $"center_{blurtReleaseTarget}";
                                break;
                            case 2:
                                blurtReleaseTarget = $"right_{blurtReleaseTarget}";
                                break;
                        }

                        // The rest of the placement logic runs only when this returns true.
                        // blurtToRemove is a blurt that was already on that goal and is being
                        // displaced.
                        if (WorldController.TryPlaceBlurtAtGoal(blurt, goalIndex, 0.015f, out var blurtToRemove, out var isBlurtPlaced, true))
                        {
                            // The displaced blurt is locked and set to Moving, then walks home and
                            // becomes Idle and draggable again. It is taken out of the goals and
                            // the strategy right away, and a Remove answer-change is logged for
                            // it.
                            if (blurtToRemove != null)
                            {
                                blurtToRemove.IsDraggableEnabled = false;
                                blurtToRemove.State = BlurtState.Moving;
                                WorldController.WalkBlurtToDefaultPlane(blurtToRemove, true)
                                    .Then(() =>
                                    {
                                        blurtToRemove.State = BlurtState.Idle;
                                        blurtToRemove.IsDraggableEnabled = true;
                                    });
                                WorldController.RemoveBlurtFromAnyGoal(blurtToRemove);
                                ValidityStrategy.TryRemoveOption(blurtToRemove.SoundId);

                                string soundIdRemoval = $"/{blurtToRemove.SoundId}/";
                                var previousOptionsRemoval = WorldController.GetBlurtPlacedPhonemes();
                                for (int i = 0; i < previousOptionsRemoval.Count; i++)
                                {
                                    if (previousOptionsRemoval[i].Equals($"/{blurt.SoundId}/"))
                                    {
                                        previousOptionsRemoval.RemoveAt(i);
                                    }
                                }

                                // Tells the DragEnd event that the target box held a blurt before
                                // this one arrived.
                                isEmpty = false;
                                var answerChangeRemove = new AnswerChangeEvent(AnswerChangeEvent.EventType.Remove, soundIdRemoval, previousOptionsRemoval.ToArray());
                                answerChangeRemove.SetAnswerDropzone(blurtReleaseTarget);
                                LearningAnalyticsService.AddAnalyticsEvent(answerChangeRemove);
                            }

                            var dragEnd = new DragEndInteractionEvent(blurt.View.CenterPosition, _dragStartPosition, "blurt_" + blurtIndex, (long)(DateTime.Now - _dragStartTime).TotalMilliseconds);
                            dragEnd.SetDestinationObjectName(blurtReleaseTarget);
                            dragEnd.SetObjectValue($"/{blurt.SoundId}/");
                            dragEnd.SetDestinationEmpty(isEmpty);
                            LearningAnalyticsService.AddAnalyticsEvent(dragEnd);
                            // The strategy records the sound at the box. Setting the state to
                            // Placed also keeps the not-placed branch below from running.
                            ValidityStrategy.TryPlaceOption(blurt.SoundId, goalIndex);
                            blurt.AnimatorLinkPosition = goalIndex;
                            blurt.State = BlurtState.Placed;
                            

                            string soundId = $"/{blurt.SoundId}/";
                            var previousOptions = WorldController.GetBlurtPlacedPhonemes();
                            var eventType = AnswerChangeEvent.EventType.Add;
                            // A blurt that came off a goal and lands on one is logged as Move;
                            // otherwise it is logged as Add.
                            if (blurt == _removedBlurt)
                            {
                                eventType = AnswerChangeEvent.EventType.Move;
                            }
                            var answerChange = new AnswerChangeEvent(eventType, soundId, previousOptions.ToArray());
                            answerChange.SetAnswerDropzone(blurtReleaseTarget);
                            LearningAnalyticsService.AddAnalyticsEvent(answerChange);
                            // Placing any blurt hides the hand and ends the guided drag. The burst
                            // is restarted on the placed box only.
                            WorldController.HelpingHand.Hide();
                            _guidedDrag = false;
                            int[] goalAsArray = {goalIndex};
                            WorldController.StopGoalVfx(GoalBoxVfxType.Burst);
                            WorldController.PlayGoalVfx(goalAsArray, GoalBoxVfxType.Burst);

                            // When every box needed for submission is filled, scaffolding locks
                            // all blurts so only the submit button remains. The submit button is
                            // enabled and the phase becomes Submit, which changes the next
                            // inactivity prompt.
                            if (ValidityStrategy.AreBlurtsReadyForSubmission())
                            {
                                if (_isForcedScaffolding)
                                {
                                    WorldController.SetAllBlurtsDraggableEnabled(false);
                                }
                                WorldController.SetSubmitButtonEnabled(true, true);
                                _currentBossPhase = GameplayPhase.Submit;
                                InactivityService.RestartTimer();
                            }
                            else
                            {
                                if (_isForcedScaffolding)
                                {
                                    // Only other option is a wrong option dropped by accident
                                    // Move to next scaffolding point
                                    _currentBossPhase = GameplayPhase.WA3;
                                    // Advancing the index moves the scaffold to the next box. For
                                    // example, after box 0 is filled the index becomes 1 and the
                                    // prompt targets the second sound of CurrentAnswer.
                                    _scaffoldingGoalIndex += 1;
                                    ValidityStrategy.ForceScaffoldingIndex = _scaffoldingGoalIndex;
                                    PlayScaffoldingForSound(_scaffoldingGoalIndex);
                                }
                                else
                                {
                                    _currentBossPhase = GameplayPhase.DragBlurt;
                                    InactivityService.RestartTimer();
                                }
                            }
                        }
                    }

                    // Reached when the blurt missed every goal or the placement was refused. The
                    // blurt is locked, removed from the strategy and the goals, and walked home.
                    if (blurt.State != BlurtState.Placed)
                    {
                        blurt.IsDraggableEnabled = false;
                        ValidityStrategy.TryRemoveOption(blurt.SoundId);
                        WorldController.RemoveBlurtFromAnyGoal(blurt);
                        
                        // A blurt that came off a goal and did not land again logs a DragEnd event
                        // and a Remove answer-change. The Remove dropzone name is built from
                        // goalIndex with the same side prefixes as above.
                        if (blurt == _removedBlurt)
                        {
                            string blurtReleased = "answer_box";
                            switch (goalIndex)
                            {
                                case 0:
                                    blurtReleased = $"left_{blurtReleased}";
                                    break;
                                case 1:
                                    blurtReleased = $"center_{blurtReleased}";
                                    break;
                                case 2:
                                    blurtReleased = $"right_{blurtReleased}";
                                    break;
                            }
                            var blurtDragEnd = new DragEndInteractionEvent(blurt.View.CenterPosition, _dragStartPosition, "blurt_" + blurtIndex, (long)(DateTime.Now - _dragStartTime).TotalMilliseconds);
                            blurtDragEnd.SetDestinationObjectName(blurtReleaseTarget);
                            blurtDragEnd.SetObjectValue($"/{blurt.SoundId}/");
                            blurtDragEnd.SetDestinationEmpty(true);
                            LearningAnalyticsService.AddAnalyticsEvent(blurtDragEnd);
                            string soundIdRemove = $"/{blurt.SoundId}/";
                            var previousOptionsRemove = WorldController.GetBlurtPlacedPhonemes();
                            var blurtChangedRemove = new AnswerChangeEvent(AnswerChangeEvent.EventType.Remove, soundIdRemove, previousOptionsRemove.ToArray());
                            blurtChangedRemove.SetAnswerDropzone(blurtReleased);
                            LearningAnalyticsService.AddAnalyticsEvent(blurtChangedRemove);
                        }
                        // After the walk home the phase returns to DragBlurt unless the answer is
                        // still complete, and the blurt becomes Idle and draggable. In scaffolding
                        // the phase stays WA3 and the hand guides this blurt toward the current
                        // box. The timer restarts in every case.
                        WorldController.WalkBlurtToDefaultPlane(blurt, true).Then(() =>
                        {
                            if (!ValidityStrategy.AreBlurtsReadyForSubmission())
                            {
                                _currentBossPhase = GameplayPhase.DragBlurt;
                            }

                            blurt.IsDraggableEnabled = true;
                            blurt.State = BlurtState.Idle;
                            
                            if (_isForcedScaffolding)
                            {
                                _currentBossPhase = GameplayPhase.WA3;
                                _isBlurtHelpingHandShowing = true;
                                PlayBlurtHelpingHandSequence(blurt, _scaffoldingGoalIndex);
                            }

                            InactivityService.RestartTimer();
                        });
                    }
                    // Both resets run whatever the outcome, so the next Tap is logged and the
                    // blurts stop looking at the released one.
                    _isDragEvent = false;
                    WorldController.SetBlurtsLookAtTarget(null, false);
                    break;

                // Logs a tap only when no drag is in progress and the blurt is draggable. During
                // scaffolding a tap replays the helping hand from the tapped blurt to the current
                // scaffolding box.
                case DraggableEventArgs.EventType.Tap:
                    if (_isDragEvent == false && blurt.IsDraggableEnabled)
                    {
                        var blurtTap = new TapInteractionEvent(blurt.View.CenterPosition, $"blurt_{blurtIndex}", blurt.IsDraggableEnabled);
                        blurtTap.SetObjectValue($"/{blurt.SoundId}/");
                        LearningAnalyticsService.AddAnalyticsEvent(blurtTap);

                        if (_isForcedScaffolding)
                        {
                            _currentBossPhase = GameplayPhase.WA3;
                            _isBlurtHelpingHandShowing = true;
                            PlayBlurtHelpingHandSequence(blurt, _scaffoldingGoalIndex);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Whenever a blurt becomes Idle or Held, the submit button is locked unless the strategy
        /// still reports the answer ready. Other known states are ignored, and any unknown state
        /// throws.
        /// </summary>
        protected override void OnBlurtStateChanged(object sender, BlurtStateChangedArgs args)
        {
            switch (args.State)
            {
                case BlurtState.Idle:
                case BlurtState.Held:
                    if (!ValidityStrategy.AreBlurtsReadyForSubmission())
                    {
                        WorldController.SetSubmitButtonEnabled(false, true);
                    }
                    break;
                case BlurtState.Placed:
                case BlurtState.Finished:
                case BlurtState.Celebrating:
                case BlurtState.Moving:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Stops the inactivity countdown while paused. During DragBone the bones are switched to
        /// kinematic, and OnResume switches them back.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            
            if (InactivityService != null)
            {
                InactivityService.CancelTimer();
            }
            
            if(_currentBossPhase == GameplayPhase.DragBone)
            {
                WorldController.SetAllBonesKinematicEnabled(true);
            }
        }
        
        /// <summary>
        /// The timer restarts only when a phase expects input. During None, for example while the
        /// answer sequences play, it stays stopped.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            
            if(_currentBossPhase != GameplayPhase.None)
            {
                InactivityService.RestartTimer();
            }
            
            if(_currentBossPhase == GameplayPhase.DragBone)
            {
                WorldController.SetAllBonesKinematicEnabled(false);
            }
        }
        
        /// <summary>
        /// The log name is IP_ followed by the phase, for example IP_Submit. Idle interactions are
        /// turned off and the timer is paused. The clips for the current phase play in order, and
        /// None adds no clip. The final step turns idle interactions back on and unpauses the
        /// timer. The sequence is stored so ClearInactivityVO can cancel it.
        /// </summary>
        protected override IPromise OnInactiveThresholdReached()
        {
            LearningAnalyticsService.LogInactivityPrompt($"IP_{_currentBossPhase.ToString()}", InactivityService.InactivityTimer);
            SetIdleInteractionsAllowed(false);
            InactivityService.PauseTimer(true);
            string wordVoKey = string.Format(Settings.NarratorVoKeys.WordFormat, PlayerDataService.CurrentWord);
            var clipSequences = new List<Func<IPromise>>();
            switch (_currentBossPhase)
            {
                case GameplayPhase.DragBone:
                    clipSequences.Add(()=> GameAudioService.Play(Settings.InstructionVoKeys.FeedBonePrompt));
                    break;
                case GameplayPhase.DragBlurt:
                    clipSequences.Add(()=> {
                        WorldController.MakeBlurtsPlayExpression(BlurtExpression.Attraction, false, true);
                        return GameAudioService.Play(Settings.FeedbackVoKeys.DragSoundsInOrder);
                        });
                    clipSequences.Add(()=> GameAudioService.Play(wordVoKey));
                    break;
                case GameplayPhase.Submit:
                    clipSequences.Add(()=> {
                        WorldController.MakeBlurtsPlayExpression(BlurtExpression.Attraction, false, true);
                        WorldController.PlaySubmitButtonAttractVfx(true, true);
                        return GameAudioService.Play(Settings.InstructionVoKeys.IfThinkTheseSounds);
                        });
                    clipSequences.Add(()=> GameAudioService.Play(Settings.InstructionVoKeys.MakeTheWord));
                    clipSequences.Add(()=> GameAudioService.Play(wordVoKey));
                    clipSequences.Add(()=> GameAudioService.Play(Settings.InstructionVoKeys.TapCheckmark));
                    break;
                case GameplayPhase.WA3:
                    clipSequences.Add(()=> GameAudioService.Play(Settings.InstructionVoKeys.DragToBox));
                    break;
            }
            
            clipSequences.Add(() => {
                SetIdleInteractionsAllowed(true);
                InactivityService.PauseTimer(false);
                return Promise.Resolved();
            });
            
            _inactivitySequence = PromiseUtilities.Sequence(clipSequences);
            return _inactivitySequence;
        }
        
        /// <summary>
        /// Stops every clip that any branch of OnInactiveThresholdReached can play, turns off the
        /// submit attract effect and cancels the prompt sequence. A clip added to the prompt needs
        /// a matching Stop here.
        /// </summary>
        private void ClearInactivityVO()
        {
            GameAudioService.Stop(Settings.InstructionVoKeys.FeedBonePrompt);
            GameAudioService.Stop(Settings.FeedbackVoKeys.DragSoundsInOrder);
            GameAudioService.Stop(Settings.InstructionVoKeys.IfThinkTheseSounds);
            GameAudioService.Stop(Settings.InstructionVoKeys.MakeTheWord);
            GameAudioService.Stop(Settings.InstructionVoKeys.TapCheckmark);
            WorldController.PlaySubmitButtonAttractVfx(false, false);
            GameAudioService.Stop(Settings.InstructionVoKeys.DragToBox);
            string wordVoKey = string.Format(Settings.NarratorVoKeys.WordFormat, PlayerDataService.CurrentWord);
            GameAudioService.Stop(wordVoKey);
            _inactivitySequence?.RequestCancel();
        }

        /// <summary>
        /// Sets the phase to None and clears the timer, prompts, hand, submit button and goal
        /// effects. Once the base answer sequence finishes, the strategy decides the result. A
        /// correct answer chains the Ca sequence, the round outro and TryStartNextRound; anything
        /// else runs PlayWaSequence. The submit is then logged.
        /// </summary>
        protected override void OnSubmitButtonClicked(object sender, ClickableEventArgs args)
        {
            base.OnSubmitButtonClicked(sender, args);

            _currentBossPhase = GameplayPhase.None;
            InactivityService.CancelTimer();
            ClearInactivityVO();
            // Captured by the callback below and set to false only on the incorrect path, before
            // LogSubmit reads it.
            bool isCorrect = true;
            var submitType = SubmitEvent.EventType.Wrong;
            // The submit type depends on the wrong-attempt count before this submission: it is
            // Correct while fewer than 3 are recorded and Wrong from 3 on.
            if (ScoreService.RoundWrongAttemptsCount < 3)
            {
                submitType = SubmitEvent.EventType.Correct;
            }
            WorldController.HelpingHand.Hide();
            WorldController.SetSubmitButtonEnabled(false, true);
            WorldController.StopAllGoalVfx();
            
            SetIdleInteractionsAllowed(false);
            PlayBaseAnswerSequence().Then(() =>
            {
                // The expected answer is logged next to the placed phonemes, wrapped in slashes
                // like every other sound id.
                string[] answerSubmission = new string[PlayerDataService.CurrentAnswer.Length];
                for (int i = 0; i < answerSubmission.Length; i++)
                {
                    answerSubmission[i] = $"/{PlayerDataService.CurrentAnswer[i]}/";
                }
                if (ValidityStrategy.IsAnswerCorrect())
                {
                    PlayCaSequence()
                        .Chain(PlayRoundOutroSequence)
                        .Chain(TryStartNextRound);
                }
                else
                {
                    isCorrect = false;
                    PlayWaSequence();
                }
                LearningAnalyticsService.LogSubmit(isCorrect, submitType, WorldController.GetBlurtPlacedPhonemes().ToArray(), answerSubmission);
            });
        }

        /// <summary>
        /// Counts the round as answered and locks the blurts. The steps then run in order: the
        /// phonemes, a 0.75 s pause, the seek bar with the dog's ear spin and the blurt linking in
        /// parallel, the elongated word, the full card with the blurts moving onto the dog's back,
        /// the combined word, the celebration, and finally CompleteCaSequence.
        /// </summary>
        private IPromise PlayCaSequence()
        {
            WorldController.SetDogDividersVisibility(false);
            ScoreService.AddAnswered();
            
            WorldController.SetAllBlurtsDraggableEnabled(false);

            return PromiseUtilities.Sequence(
                ()=> PlayIndividualPhonemesSequence(true),
                ()=> WaitPromiseService.Run(.75f, "soundhound.coroutines"),
                () => {
                    WorldController.EnableSeekBar(true);
                    return PromiseUtilities.All(WorldController.MakeDogPlayExpression(DogExpression.SpinEars),
                        WorldController.PlayBlurtsLinking(true));
                },
                PlayElongatedWordSequence,
                () => {
                    WorldController.SetCardState(CardState.FullyVisible);
                    return WorldController.MoveBlurtsToDogsBack();
                },
                PlayCombinedWord,
                ()=> WorldController.MakeDogPlayExpression(DogExpression.Celebration),
                CompleteCaSequence);
        }

        /// <summary>
        /// Starts with a 0.5 s wait. A perfect answer then runs PlayPerfectCaSequence; any other
        /// answer destroys the card and has the dogs leave the back with false. Both paths then
        /// reset the placed blurts and mark every blurt Finished.
        /// </summary>
        private IPromise CompleteCaSequence()
        {
            var finishSequencesList = new List<Func<IPromise>>();
            finishSequencesList.Add(()=> WaitPromiseService.Run(.5f, "soundhound.coroutines"));
            var finishSequences = finishSequencesList;
            if (ScoreService.IsPerfectAnswer())
            {
                finishSequences.Add(PlayPerfectCaSequence);
            }
            else
            {
                // This call runs while the list is built, not as a sequence step, so the card is
                // hidden before the 0.5 s wait begins.
                WorldController.SetCardState(CardState.Hidden);
                finishSequences.Add(()=> {
                    WorldController.DestroyCard();
                    return Promise.Resolved();
                });
                finishSequences.Add(()=> WorldController.LeaveDogsBack(false));
            }
            finishSequences.Add(()=> ResetPlacedBlurts(false));
            finishSequences.Add(() => {
                WorldController.SetAllBlurtsStates(BlurtState.Finished);
                return Promise.Resolved();
            });
            
            return PromiseUtilities.Sequence(finishSequences);
        }

        /// <summary>
        /// Marks the card Completed and lets the dogs leave with true. Only after that does the
        /// card move to its round-end position, using 0.2f.
        /// </summary>
        public IPromise PlayPerfectCaSequence()
        {
            return PromiseUtilities.Sequence(() =>
            {
                WorldController.SetCardState(CardState.Completed);
                return WorldController.LeaveDogsBack(true);
            }, () => WorldController.MoveCardToRoundEndPosition(0.2f));
        }

        /// <summary>
        /// The wrong attempt is counted first, so the switch below sees the count including this
        /// submission: 1 gives Wa1, 2 gives Wa2, 3 gives Wa3, and any other count, such as 4, gives
        /// Wa1. The blurts are locked until the chosen sequence unlocks them.
        /// </summary>
        private IPromise PlayWaSequence()
        {
            ScoreService.AddWrongAttempt();
            WorldController.SetAllBlurtsDraggableEnabled(false);
            
            var sequences = new List<Func<IPromise>>();
            sequences.Add(() => PlayIndividualPhonemesSequence(true));
            sequences.Add(()=> WorldController.MakeDogPlayExpression(DogExpression.DropEars));

            // If the sound in goal 0 matches the first answer sound, only boxes 1 and 2 are reset
            // and the first placement stays. PlayWa3Sequence then finds box 0 filled and starts
            // scaffolding from box 1.
            if (WorldController.GetBlurtPlacedStates()[0].SoundId == PlayerDataService.CurrentAnswer[0])
            {
                sequences.Add(()=> GameAudioService.Play(Settings.FeedbackVoKeys.NotQuiteButFirstRight));
                sequences.Add(() => PromiseUtilities.All(
                    GameAudioService.Play(Settings.BlurtVoKeys.ChorusHuh),
                    WorldController.MakeBlurtsPlayExpression(BlurtExpression.Aghast, false, false)));
                sequences.Add(()=> ResetPlacedBlurtsAtIndices(new []{1, 2}, true));
            }
            else
            {
                sequences.Add(()=> GameAudioService.Play(Settings.FeedbackVoKeys.DoesntSoundRight));
                sequences.Add(() => PromiseUtilities.All(
                    GameAudioService.Play(Settings.BlurtVoKeys.ChorusHuh),
                    WorldController.MakeBlurtsPlayExpression(BlurtExpression.Aghast, false, false)));
                sequences.Add(()=> ResetPlacedBlurts(true));
            }

            switch (ScoreService.RoundWrongAttemptsCount)
            {
                case 2:
                    sequences.Add(PlayWa2Sequence);
                    break;
                case 3:
                    sequences.Add(PlayWa3Sequence);
                    break;
                default:
                    sequences.Add(PlayWa1Sequence);
                    break;
            }
            
            _waSequence = PromiseUtilities.Sequence(sequences);
            return _waSequence;
        }

        /// <summary>
        /// Logs feedback level 1 and plays the two feedback clips. It then repeats the steps of
        /// OnBlurtsComeToRestNormal: unlock, pulse, instruction, word, attraction and burst. It
        /// ends in DragBlurt with the timer restarted.
        /// </summary>
        private IPromise PlayWa1Sequence()
        {
            LearningAnalyticsService.LogFeedback("DragSoundsInOrder", 1);
            var sequences = new List<Func<IPromise>>();
            sequences.Add(()=> GameAudioService.Play(Settings.FeedbackVoKeys.Oops));
            sequences.Add(()=> GameAudioService.Play(Settings.FeedbackVoKeys.TryAgain));
            sequences.Add(()=> {
                WorldController.SetAllBlurtsDraggableEnabled(true);
                SetIdleInteractionsAllowed(true);
                WorldController.PlayGoalVfx(_targetGoalIndices, GoalBoxVfxType.Pulse);
                return GameAudioService.Play(Settings.InstructionVoKeys.DragSoundsInOrder);
            });
            sequences.Add(()=> {
                string wordVoKey = string.Format(Settings.NarratorVoKeys.WordFormat, PlayerDataService.CurrentWord);
                return GameAudioService.Play(wordVoKey);
            });
            sequences.Add(()=> WorldController.MakeBlurtsPlayExpression(BlurtExpression.Attraction, true, true));
            sequences.Add(()=> WorldController.PlayGoalVfx(_targetGoalIndices, GoalBoxVfxType.Burst));
            sequences.Add(() => {
                _currentBossPhase = GameplayPhase.DragBlurt;
                InactivityService.RestartTimer();
                return Promise.Resolved();
            });
            
            return PromiseUtilities.Sequence(sequences);
        }

        /// <summary>
        /// Stops the instruction and word clips that PlayWa1Sequence and the question sequence
        /// play. It is called on blurt pickup together with the cancel of _waSequence.
        /// </summary>
        private void ClearWAVO()
        {
            GameAudioService.Stop(Settings.InstructionVoKeys.DragSoundsInOrder);
            string wordVoKey = string.Format(Settings.NarratorVoKeys.WordFormat, PlayerDataService.CurrentWord);
            GameAudioService.Stop(wordVoKey);
        }

        /// <summary>
        /// Logs feedback level 2 and shows the dog dividers, which stay visible until
        /// PlayCaSequence or ResetForRound hides them. It then plays the listen clip, the word, the
        /// emphasized word and the drag instruction, and finally returns to DragBlurt with the
        /// effects on and the blurts unlocked. The current word is read once, when the list is
        /// built.
        /// </summary>
        private IPromise PlayWa2Sequence()
        {
            LearningAnalyticsService.LogFeedback("ListenThenDragSoundsInOrder", 2);
            var currentWord = PlayerDataService.CurrentWord;
            var sequences = new List<Func<IPromise>>();
            sequences.Add(()=> {
                WorldController.SetDogDividersVisibility(true);
                return Promise.Resolved();
            });
            sequences.Add(()=> GameAudioService.Play(Settings.FeedbackVoKeys.ListenToSoundsOf));
            sequences.Add(() =>
            {
                string wordVoKey = string.Format(Settings.NarratorVoKeys.WordFormat, currentWord);
                return GameAudioService.Play(wordVoKey);
            });
            sequences.Add(() =>
            {
                string emphasizeWordVoKey = string.Format(Settings.NarratorVoKeys.WordEmphasizedFormat, currentWord);
                return GameAudioService.Play(emphasizeWordVoKey);
            });
            sequences.Add(()=> GameAudioService.Play(Settings.FeedbackVoKeys.DragSoundsInOrder));
            sequences.Add(()=> {
                _currentBossPhase = GameplayPhase.DragBlurt;
                InactivityService.RestartTimer();
                WorldController.PlayGoalVfx(_targetGoalIndices, GoalBoxVfxType.Pulse);
                WorldController.PlayGoalVfx(_targetGoalIndices, GoalBoxVfxType.Burst);
                WorldController.SetAllBlurtsDraggableEnabled(true);
                SetIdleInteractionsAllowed(true);
                return Promise.Resolved();
            });
            
            return PromiseUtilities.Sequence(sequences);
        }
         
        /// <summary>
        /// Logs feedback level 3, turns on forced scaffolding and marks the round as scaffolded for
        /// the outro's RoundEndEvent. The scaffolding index becomes the first empty goal, or stays
        /// 0 if none is empty.
        /// </summary>
        private IPromise PlayWa3Sequence()
        {
            LearningAnalyticsService.LogFeedback("DragSoundsWithHelpingHand", 3);
            _isForcedScaffolding = true;
            UsedScaffolding = true;
            _scaffoldingGoalIndex = 0;
            ValidityStrategy.ForceScaffoldingIndex = _scaffoldingGoalIndex;

            var placedStates = WorldController.GetBlurtPlacedStates();
            int unplacedBlurtIndex = 0;
            for (int i = 0; i < placedStates.Length; i++)
            {
                if (placedStates[i] == null)
                {
                    unplacedBlurtIndex = i;
                    _scaffoldingGoalIndex = i;
                    ValidityStrategy.ForceScaffoldingIndex = _scaffoldingGoalIndex;
                    break;
                }
            }

            // The first goal is filled only when PlayWaSequence kept a correct first sound. In
            // that case the player first hears that sound, the index-0 feedback clip, the word and
            // praise, and scaffolding then continues at the first empty box.
            if (unplacedBlurtIndex > 0)
            {
                return PromiseUtilities.Sequence(()=> {
                        string soundId = PlayerDataService.CurrentAnswer[0];
                        string soundVoKey = string.Format(Settings.NarratorVoKeys.PhonemeFormat, soundId);
                        return GameAudioService.Play(soundVoKey);
                    },
                    ()=> {
                        string soundIndexVoKey = Settings.FeedbackVoKeys.IsTheIndexSoundInFeedbackKeys[0];
                        return GameAudioService.Play(soundIndexVoKey);
                    },
                    ()=> {
                        string wordVoKey = string.Format(Settings.NarratorVoKeys.WordFormat, PlayerDataService.CurrentWord);
                        return GameAudioService.Play(wordVoKey);
                    },
                    ()=> GameAudioService.Play(Settings.FeedbackVoKeys.GreatJob),
                    ()=> PlayScaffoldingForSound(unplacedBlurtIndex)
                );
            }
            
            return PlayScaffoldingForSound(unplacedBlurtIndex);
        }

        /// <summary>
        /// Selects the answer sound at soundIndex and the blurt that carries it, locks all blurts
        /// and stops the goal effects. For a three-sound answer and soundIndex 1, the target is the
        /// blurt for the second sound. IsTheIndexSoundInFeedbackKeys needs an entry for every index
        /// passed here. The sequence waits for any long-press phoneme, hovers the hand, plays the
        /// clips and the jump, pulses only the target box and starts the hand movement. Finally it
        /// enters WA3 with only the target draggable and the card clickable.
        /// </summary>
        private IPromise PlayScaffoldingForSound(int soundIndex)
        {
            string soundId = PlayerDataService.CurrentAnswer[soundIndex];
            IBlurtController targetBlurt = WorldController.GetBlurtBySound(soundId);
            WorldController.SetAllBlurtsDraggableEnabled(false);

            int[] currentTargetIndexAsArray = {soundIndex};
            WorldController.StopAllGoalVfx();
            return PromiseUtilities.Sequence(() =>
            {
                if (_scaffoldingBlurtPhonemePlayed != null)
                {
                    return _scaffoldingBlurtPhonemePlayed;
                }
                return Promise.Resolved();
            }, () =>
            {
                WorldController.HoverHelpingHandOnBlurt(targetBlurt, true);
                return Promise.Resolved();
            }, () =>
            {
                string soundVoKey = string.Format(Settings.NarratorVoKeys.PhonemeFormat, soundId);
                return GameAudioService.Play(soundVoKey);
            }, () =>
            {
                string soundIndexVoKey = Settings.FeedbackVoKeys.IsTheIndexSoundInFeedbackKeys[soundIndex];
                return GameAudioService.Play(soundIndexVoKey);
            }, () =>
            {
                string wordVoKey = string.Format(Settings.NarratorVoKeys.WordFormat, PlayerDataService.CurrentWord);
                return GameAudioService.Play(wordVoKey);
            }, 
            ()=> PlayIndividualPhoneme(targetBlurt, BlurtExpression.PhonemeJump), 
            () =>
            {
                WorldController.PlayGoalVfx(currentTargetIndexAsArray, GoalBoxVfxType.Pulse);
                _isBlurtHelpingHandShowing = true;
                PlayBlurtHelpingHandSequence(targetBlurt, soundIndex);
                return Promise.Resolved();
            }, () =>
            {
                _currentBossPhase = GameplayPhase.WA3;
                InactivityService.RestartTimer();
                targetBlurt.IsDraggableEnabled = true;
                WorldController.IsCardClickable = true;
                return Promise.Resolved();
            });
        }

        /// <summary>
        /// Starts a hand movement only when _isBlurtHelpingHandShowing is set; otherwise it hides
        /// the hand. Each new movement gets the cancel handler, and _blurtHelpingHandMovement
        /// always points to the latest one.
        /// </summary>
        private void PlayBlurtHelpingHandSequence(IBlurtController blurt, int goalIndex)
        {
            if (_isBlurtHelpingHandShowing)
            {
                _blurtHelpingHandMovement = WorldController.HelpMoveBlurtToGoal(blurt, goalIndex);
                _blurtHelpingHandMovement.CancelRequested += OnHelpingHandMovementCancelled;
            }
            else
            {
                WorldController.HelpingHand.Hide();
            }
        }

        /// <summary>
        /// Runs when the movement is asked to cancel, for example on blurt pickup. It clears the
        /// flag and hides the hand. A movement still pending is failed with
        /// PromiseCanceledException so it settles instead of staying pending.
        /// </summary>
        private void OnHelpingHandMovementCancelled(object sender, PromiseCancelRequestedEventArgs e)
        {
            _isBlurtHelpingHandShowing = false;
            WorldController.HelpingHand.Hide();
            
            if (_blurtHelpingHandMovement != null && _blurtHelpingHandMovement.State == PromiseState.Pending)
            {
                _blurtHelpingHandMovement.Fail(new PromiseCanceledException());
            }
        }

        /// <summary>
        /// Routes destruction to Dispose so event handlers are unhooked.
        /// </summary>
        private void OnDestroy()
        {
            Dispose();
        }

        /// <summary>
        /// After the base disposal it unhooks the blurt drag handler and the cancel handler of the
        /// latest helping-hand movement.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            WorldController.BlurtDragged -= OnBlurtDragged;
            if (_blurtHelpingHandMovement != null)
            {
                _blurtHelpingHandMovement.CancelRequested -= OnHelpingHandMovementCancelled;
            }
        }
    }
}
