/*
 * Runs a tutorial round in which one slot of the letter tray is empty and the player is walked
 * through filling it, blending the sounds with the slider and then submitting. RoundIntro starts
 * three timelines and waits on them. RoundGameplay starts a narrated prompt that ends by making
 * only the correct tile draggable. OnDragEnd places that tile and starts TilePlacedPrompt, which
 * enables the slider; OnSliderTouched plays the blend and enables the submit button, and
 * OnSubmitPressed checks the answer. An inactivity state, recomputed by CheckAndSetInactivityState
 * after each step, picks the idle prompt to play and the clip to stop. ForceEnd sets _skipBool so
 * the intro, gameplay setup, outro and cleanup short-circuit.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Promises = CYDAVIK.Promises;
using CYDAVIK.Mastery.Reading.Shared.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Audio;
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Chickadee;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Cuckoo;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core.Events;
using CYDAVIK.Mastery.Timeline;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay
{
    /// <summary>
    /// Tutorial variant of the round: the flow is driven by chained narration sequences, and the
    /// player can only act at the points where a sequence's last step unlocks the next interaction.
    /// </summary>
    internal class WordBirdRoundIsolateTutorial : WordBirdRoundBase
    {
        /// <summary>
        /// Used when the user needs to be prompted
        /// </summary>
        private enum InactivityState
        {
            /// <summary>
            /// Set while _onPendulumPressedPromise is unresolved, i.e. before the round has been
            /// started by the player.
            /// </summary>
            Pendulum,
            /// <summary>
            /// Set when the pendulum is done but the tray still has an empty slot.
            /// </summary>
            DragLetter,
            /// <summary>
            /// Set when the tray is full but the submit button is not yet active, so the slider
            /// still has to be pulled.
            /// </summary>
            PullSlider,
            /// <summary>
            /// Set when the tray is full and the submit button is active.
            /// </summary>
            SubmitReady
        }

        /// <summary>
        /// Read by InterruptInactivity and InactivityCallback; it is only correct if
        /// CheckAndSetInactivityState runs after every change to the pendulum, tray or submit
        /// button.
        /// </summary>
        private InactivityState _inactivityState;
        /// <summary>
        /// Completion of the isolation tile entry timeline started in RoundIntro; ForceEnd checks
        /// it to decide whether that timeline still needs skipping.
        /// </summary>
        private Promises.V1.Interfaces.IPromise _onIsolateRoundIntroCompletePromise;
        /// <summary>
        /// Stays null until ForceEnd runs. RoundGameplay tests only for null, while RoundIntro,
        /// RoundOutro and RoundCleanup test IsSkipped as well.
        /// </summary>
        private SkipBool _skipBool;

        /// <summary>
        /// Forces Round to end.
        /// </summary>
        public override void ForceEnd()
        {
            // Set first so that any round phase entered after this call sees the skip and returns
            // at once.
            _skipBool = new SkipBool
            {
                IsSkipped = true
            };
            // Tray tiles are read up front so they can be disabled below along with the draggable
            // tiles.
            var trayTiles = _elkoninBoxController.GetAllTilesInTray();
            // Each intro timeline that has not resolved is jumped to its end, so the scene reaches
            // the timeline's final pose.
            if (this._onCommonRoundIntroCompletePromise != null && this._onCommonRoundIntroCompletePromise.State != Promises.V1.Core.PromiseState.Resolved)
            {
                _timelineManager.SkipTimelineToEnd(WordBirdConstants.TimelineKeys.RoundIntroBaseTutorial);
            }
            if (this._onTileEntryRoundIntroCompletePromise != null && this._onTileEntryRoundIntroCompletePromise.State != Promises.V1.Core.PromiseState.Resolved)
            {
                _timelineManager.SkipTimelineToEnd(WordBirdConstants.TimelineKeys.RoundIntroFrontTilesEnter);
            }

            if (_onIsolateRoundIntroCompletePromise != null && _onIsolateRoundIntroCompletePromise.State != Promises.V1.Core.PromiseState.Resolved)
            {
                _timelineManager.SkipTimelineToEnd(WordBirdConstants.TimelineKeys.RoundIntroIsolationTilesEnter);
            }

            // Cancelling a pending prompt also fires the CancelRequested handler attached in
            // DragLetterTilePrompt, which stops its clips and resumes the inactivity timer.
            if (_cancelableVoSequence != null && _cancelableVoSequence.State == Promises.V1.Core.PromiseState.Pending)
            {
                _cancelableVoSequence.RequestCancel();
            }

            // Null entries are skipped; every remaining tile is made non-interactive and its idle
            // break animations are turned off.
            foreach (var draggableTile in _draggableTiles)
            {
                if (draggableTile is null)
                    continue;

                draggableTile.Model.Interactable = false;
                this.SetTileIdleBreakSequencePromise(draggableTile, false);
            }
            foreach (var trayTile in trayTiles)
            {
                if (trayTile is null)
                    continue;

                trayTile.Model.Interactable = false;
                this.SetTileIdleBreakSequencePromise(trayTile, false);
            }
            _chickadeeController.ToggleChickadeeIdleBreaks(false);

            // Resolving these promises lets a round still waiting on the pendulum or on completion
            // move on; the checks avoid resolving a promise twice.
            if (this._onPendulumPressedPromise != null && this._onPendulumPressedPromise.State != Promises.V1.Core.PromiseState.Resolved)
            {
                _onPendulumPressedPromise.Resolve();
            }

            if (this._onRoundCompletePromise != null && this._onRoundCompletePromise.State != Promises.V1.Core.PromiseState.Resolved)
            {
                _onRoundCompletePromise.Resolve();
            }
        }

        /// <summary>
        /// Overridden to show hand pointing at pendulum.
        /// </summary>
        protected override Promises.V1.Interfaces.IPromise PendulumWait()
        {
            // The pendulum promise is unresolved at this point, so the state becomes Pendulum and
            // the registered callback will repeat the tap prompt on inactivity.
            CheckAndSetInactivityState();
            _inactivityService.SetupFeedbackCallback(InactivityCallback);
            var birdHousePos = _birdHouseController.View.PendulumHelpingHandPos.position;
            _helpingHandService.Show(birdHousePos, true);
            _audioManager.Play(NarratorVo.TapHereToGetStarted);
            return base.PendulumWait();
        }

        /// <inheritdoc />
        protected override Promises.V1.Interfaces.IPromise RoundIntro()
        {
            // A ForceEnd before the intro skips all intro timelines and setup.
            if (this._skipBool != null && _skipBool.IsSkipped)
            {
                return Promises.V1.Core.Promise.Resolved();
            }

            base.RoundIntro();
            // Tray is set up locked; the only tile the player can move is made interactable at the
            // end of TutorialIntroPrompt.
            SetupTiles(ElkoninBoxTrayMode.Locked);
            // OnSliderTouched is wired here but only fires once TilePlacedPrompt sets the slider
            // to Clickable.
            _birdHouseController.SetupSliderClickCallback(OnSliderTouched);
            List<ITileController> trayTiles = this._elkoninBoxController.GetAllTilesInTray();
            // Position of the empty slot; -1 if the tray has no null entry, in which case none of
            // the per-slot mutes below apply.
            int emptyIndex = trayTiles.IndexOf(null);

            var onTileEntryMetaData = new TimelineMetadata
            {
                MuteList = new List<string>()
            };

            var onIsolationEntryMetaData = new TimelineMetadata
            {
                MuteList = new List<string>()
            };

            // With four or fewer draggable tiles the outer right track of the front tile entry
            // timeline has nothing to animate, so it is muted.
            if (this._draggableTiles.Count <= 4)
            {
                onTileEntryMetaData.MuteList.Add("Tile Right Outer Transform");
                onTileEntryMetaData.MuteList.Add("Tile Right Outer Animator");
            }

            // A tray of fewer than four slots has no fourth tile to bring in.
            if (trayTiles.Count < 4)
            {
                onIsolationEntryMetaData.MuteList.Add("Tile 4 Transform");
                onIsolationEntryMetaData.MuteList.Add("Tile 4 Animator");
            }

            // The track of the empty slot is muted so no tile animates into it. Example: a
            // three-slot tray with the gap at index 1 mutes Tile 4 and Tile Mid, so only the left
            // and right tiles enter.
            if (emptyIndex == 0)
            {
                onIsolationEntryMetaData.MuteList.Add("Tile Left Transform");
                onIsolationEntryMetaData.MuteList.Add("Tile Left Animator");
            }
            else if (emptyIndex == 1)
            {
                onIsolationEntryMetaData.MuteList.Add("Tile Mid Transform");
                onIsolationEntryMetaData.MuteList.Add("Tile Mid Animator");
            }
            else if (emptyIndex == 2)
            {
                onIsolationEntryMetaData.MuteList.Add("Tile Right Transform");
                onIsolationEntryMetaData.MuteList.Add("Tile Right Animator");
            }
            else if (emptyIndex == 3)
            {
                onIsolationEntryMetaData.MuteList.Add("Tile 4 Transform");
                onIsolationEntryMetaData.MuteList.Add("Tile 4 Animator");
            }
            // Entry positions are prepared before the isolation timeline starts playing, since the
            // timeline animates the tray tiles.
            _birdHouseController.SetupIsolationTrayTileEntryPositions();
            _onIsolateRoundIntroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.RoundIntroIsolationTilesEnter, onIsolationEntryMetaData);

            string wordData = _roundManager.GetCurrentRoundData().Word;

            // The chick's clip plays the elongated form of the round word followed by the normal
            // form.
            var metaData = new TimelineMetadata
            {
                SettableAudioSourceSequences = new List<TimelineSettableAudioSourceSequence>
                {
                    new TimelineSettableAudioSourceSequence
                    {
                        ClipName = "Chick Speaks Words",
                        AudioClipSequence = new List<AudioClip>
                        {
                            _audioManager.GetAudioSource(ChickadeeSoundKeys.ElongatedWord, wordData).clip,
                            _audioManager.GetAudioSource(ChickadeeSoundKeys.Word, wordData).clip
                        }
                    },
                }
            };

            _onCommonRoundIntroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.RoundIntroBaseTutorial, metaData);
            _onTileEntryRoundIntroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.RoundIntroFrontTilesEnter, onTileEntryMetaData);
            // All three timelines are already playing; the lambdas only return the stored
            // promises, so Sequence awaits their completion in this order rather than starting
            // them in it.
            var introPromises = new List<Func<Promises.V1.Interfaces.IPromise>>
            {
                () => _onCommonRoundIntroCompletePromise,
                () => _onTileEntryRoundIntroCompletePromise,
                () => _onIsolateRoundIntroCompletePromise
            };
            return PromiseUtilities.Sequence(introPromises);
        }

        /// <summary>
        /// Runs when the player taps the slider. The hand and any idle prompt are cleared and the
        /// timer is paused while the scripted blend plays.
        /// </summary>
        private void OnSliderTouched()
        {
            _helpingHandService.Hide();
            InterruptInactivity();
            _inactivityService.PauseTimer(true);
            List<ITileController> trayTiles = this._elkoninBoxController.GetAllTilesInTray();
            // The last tray slot is the end point of the slider's travel.
            ITileController emptySlotTile = trayTiles[trayTiles.Count - 1];
            string roundDataWord = _roundManager.GetCurrentRoundData().Word;
            _birdHouseController.SetSliderInteractivityState(BirdhouseSliderInteractivityState.NoInteraction);
            _birdHouseController.ToggleSliderGlow(true);
            var sliderTransform = _birdHouseController.View.SliderAnimator.transform;
            var startSliderPos = sliderTransform.position;

            // Target x is the right edge of the last tile: its x plus half its collider width,
            // e.g. x 4 with width 2 gives 5. The slider keeps its own y and z.
            var emptySlotDestPos =
                new Vector3(
                    emptySlotTile.View.RootObject.transform.position.x + emptySlotTile.View.Collider.size.x / 2,
                    startSliderPos.y, startSliderPos.z);
            var narratorVoKey = NarratorVo.NarrWordElongatedFormat;
            // The move, the tray tracking and the elongated narration share this duration so they
            // finish together.
            var duration = _audioManager.GetSoundClipDuration(narratorVoKey, roundDataWord);
            List<Func<Promises.V1.Interfaces.IPromise>> sliderSequence = new List<Func<Promises.V1.Interfaces.IPromise>>
            {
                () =>
                {
                    sliderTransform.DOMove(emptySlotDestPos, duration);
                    // Tray tiles follow the slider across slots 0 to the last index over the same
                    // time as the move.
                    _elkoninBoxController.TrackSliderPosition(duration, 0, trayTiles.Count - 1);
                    return _audioManager.Play(narratorVoKey, roundDataWord);
                },
                () =>
                {
                    // After the blend the read-aloud UI and glow are turned off, the slider
                    // returns to its start, and the tiles settle back into their tray positions.
                    _worldController.ToggleReadAloudUi(false);
                    _birdHouseController.ToggleSliderGlow(false);
                    _birdHouseController.ResetSliderPosition();
                    _elkoninBoxController.TweenTilesToTrayPositions(WordBirdConstants.TileRepositionDuration);
                    return _audioManager.Play(NarratorVo.WeGotIt);
                },
                () =>
                {
                    return _waitPromiseService.Run(0.5f);
                },
                () => _audioManager.Play(NarratorVo.TapTheCheckmark),
                () =>
                {
                    // The timer paused at the start is resumed, the hand points at the submit
                    // button and the button is enabled; the recomputed state is then SubmitReady
                    // if the tray is full and the button reports active.
                    _inactivityService.PauseTimer(false);
                    var submitHelpingHandPos = _birdHouseController.View.SubmitButtonHelpingHandPos.position;
                    _helpingHandService.Show(submitHelpingHandPos, true);
                    _birdHouseController.ToggleSubmitButtonInteractivity(true);
                    CheckAndSetInactivityState();
                    return Promises.V1.Core.Promise.Resolved();
                }
            };
            PromiseUtilities.Sequence(sliderSequence);
        }

        /// <inheritdoc />
        protected override Promises.V1.Interfaces.IPromise RoundGameplay()
        {
            // Setup runs only if ForceEnd has not been called; either way the round completion
            // promise is returned.
            if (this._skipBool == null)
            {
                // Tiles return to their tray positions, their animators are reset, and their idle
                // breaks are started.
                _elkoninBoxController.TweenTilesToTrayPositions(WordBirdConstants.TileRepositionDuration);
                foreach (ITileController draggableTile in this._draggableTiles)
                {
                    draggableTile.View.TileAnimator.SetTrigger(WordBirdAnimationData.WordBirdTileAnimationTriggers.Reset.ToString());
                    this.SetTileIdleBreakSequencePromise(draggableTile, true);
                }
                List<ITileController> trayTiles = this._elkoninBoxController.GetAllTilesInTray();
                foreach (var trayTile in trayTiles)
                {
                    if (trayTile is null)
                        continue;

                    trayTile.View.TileAnimator.SetTrigger(WordBirdAnimationData.WordBirdTileAnimationTriggers.Reset.ToString());
                    this.SetTileIdleBreakSequencePromise(trayTile, true);
                }
                _chickadeeController.ToggleChickadeeIdleBreaks(true);
                // Stored so ForceEnd can cancel the intro narration.
                _cancelableVoSequence = this.TutorialIntroPrompt();
            }

            return this._onRoundCompletePromise;
        }

        /// <inheritdoc />
        protected override void OnSubmitPressed()
        {
            // The hand and idle prompt are cleared, and the button is disabled before the attempt
            // is recorded and checked, so the answer cannot be submitted twice.
            _helpingHandService.Hide();
            InterruptInactivity();
            _birdHouseController.ToggleSubmitButtonInteractivity(false);
            AddAttemptedAnswer();
            CheckAnswerCorrectness();
        }

        protected override Promises.V1.Interfaces.IPromise RoundOutro()
        {
            // A forced end skips the outro animations.
            if (this._skipBool != null && _skipBool.IsSkipped)
            {
                return Promises.V1.Core.Promise.Resolved();
            }

            return base.RoundOutro();
        }

        protected override Promises.V1.Interfaces.IPromise RoundCleanup()
        {
            // On a forced end, the scene is snapped into its end-of-round state with zero-time
            // cross fades before the base cleanup runs.
            if (this._skipBool != null && _skipBool.IsSkipped)
            {
                if (this._tileForScoreTree != null)
                {
                    // The tile for the score tree is still added, so the score tree gets it even
                    // though the outro was skipped.
                    _scoreTreeController.AddTileToScoreTree(_tileForScoreTree);
                }
                this._worldController.ToggleScoreTree(false);
                // Camera is pulled out, the cuckoo is moved out of sight, and the birdhouse doors
                // are shown closed.
                this._worldController.View.WorldCameraAnimator.SetBool(WordBirdAnimationData.WorldCameraAnimationBools.In.ToString(), false);
                this._worldController.View.WorldCameraAnimator.CrossFadeInFixedTime(WordBirdAnimationData.WorldCameraAnimationStates.PulledOut.ToString(), 0f);
                this._cuckooController.View.RootObject.transform.position = _worldController.View.OutOfSightTransform.position;
                this._cuckooController.View.CuckooAnimator.CrossFadeInFixedTime(WordBirdAnimationData.CuckooAnimationStates.Idle_In.ToString(), 0f);
                this._birdHouseController.View.BirdHouseAnimator.CrossFadeInFixedTime(WordBirdAnimationData.BirdHouseAnimationStates.DoorsClosed.ToString(), 0f);
            }

            return base.RoundCleanup();
        }

        /// <summary>
        /// Handles stuff on drag end.
        /// </summary>
        protected override void OnDragEnd(ITileController tileController, DraggableEventArgs args)
        {
            // Tiles stop looking at anything once a drag finishes.
            SetTilesLookAt(null);
            if (this._elkoninBoxController.TileWithinTrayDropZone(tileController))
            {
                // Only an interactable tile is accepted, which in this round is the answer tile
                // unlocked by TutorialIntroPrompt. It is locked after placement, and the timer is
                // reset and paused until TilePlacedPrompt resumes it.
                if (tileController.Model.Interactable)
                {
                    _helpingHandService.Hide();
                    _elkoninBoxController.PlaceWafbTile(tileController, args);
                    tileController.Model.Interactable = false;
                    _inactivityService.RestartTimer();
                    _inactivityService.PauseTimer(true);
                    TilePlacedPrompt();
                }
                else
                {
                    // A non-interactable tile dropped on the tray is only reported to analytics as
                    // an answer box drop; it is not placed.
                    _learningAnalyticsReporter.DragEnd(args.PointerEventData.position, tileController.Model.AnalyticsTag, tileController.Model.TileValue, "answer_box");
                }
            }
            else
            {
                // A drop outside the tray is reported as a ground drop. An interactable tile jumps
                // back to its home parent, looked up by its model index.
                _learningAnalyticsReporter.DragEnd(args.PointerEventData.position, tileController.Model.AnalyticsTag, tileController.Model.TileValue, "ground");
                if (tileController.Model.Interactable)
                {
                    var tileIdx = tileController.Model.Index;
                    var newTilePos = _draggableTileParents[tileIdx].position;
                    tileController.JumpToPosition(newTilePos, WordBirdConstants.TileJumpPower, WordBirdConstants.TileJumpDuration);
                }
            }
            // After a successful placement this gives PullSlider if the tray counts as full and
            // the submit button is still off.
            CheckAndSetInactivityState();
        }

        /// <summary>
        /// Requires _onPendulumPressedPromise to be set, since its state is read without a null
        /// check. Priority is pendulum first, then a full tray with an active submit button, then a
        /// full tray, then a tray with a gap.
        /// </summary>
        public override void CheckAndSetInactivityState()
        {
            if (_onPendulumPressedPromise.State != Promises.V1.Core.PromiseState.Resolved)
            {
                _inactivityState = InactivityState.Pendulum;
                return;
            }
            if (_elkoninBoxController.IsTrayFull())
            {
                if (_birdHouseController.IsSubmitButtonActive())
                {
                    _inactivityState = InactivityState.SubmitReady;
                }
                else
                {
                    _inactivityState = InactivityState.PullSlider;
                }
            }
            else
            {
                _inactivityState = InactivityState.DragLetter;
            }
        }

        /// <summary>
        /// Stops the narration that matches the current state before the base handling. DragLetter
        /// has no case; its clips are stopped by the cancel handler attached in
        /// DragLetterTilePrompt.
        /// </summary>
        public override void InterruptInactivity()
        {
            switch (_inactivityState)
            {
                case InactivityState.Pendulum:
                    _helpingHandService.Hide();
                    _audioManager.Stop(NarratorVo.TapHereToGetStarted);
                    break;
                case InactivityState.PullSlider:
                    _audioManager.Stop(NarratorVo.DragSliderUnderLettersAndBlendSoundsAsYouGo);
                    break;
                case InactivityState.SubmitReady:
                    _audioManager.Stop(NarratorVo.TapTheCheckmark);
                    break;
            }
            base.InterruptInactivity();
        }

        protected override Promises.V1.Interfaces.IPromise InactivityCallback()
        {

            // Each state plays its own reminder and reports the clip name to analytics; the
            // DragLetter reminder reports itself inside DragLetterTilePrompt.
            switch (_inactivityState)
            {
                case InactivityState.Pendulum:
                    _learningAnalyticsReporter.InactivityPrompt(NarratorVo.TapHereToGetStarted.ToString());
                    return _audioManager.Play(NarratorVo.TapHereToGetStarted);
                case InactivityState.DragLetter:
                    return DragLetterTilePrompt();
                case InactivityState.PullSlider:

                    _learningAnalyticsReporter.InactivityPrompt(NarratorVo.DragSliderUnderLettersAndBlendSoundsAsYouGo.ToString());
                    return _audioManager.Play(NarratorVo.DragSliderUnderLettersAndBlendSoundsAsYouGo);
                case InactivityState.SubmitReady:

                    _learningAnalyticsReporter.InactivityPrompt(NarratorVo.TapTheCheckmark.ToString());
                    return _audioManager.Play(NarratorVo.TapTheCheckmark);
                default:
                    return base.InactivityCallback();
            }
        }

        /// <summary>
        /// Builds the narrated walkthrough of the missing letter. The tray must have an empty slot:
        /// ansTiles is indexed with emptyIndex, so -1 would throw.
        /// </summary>
        private Promises.V1.Interfaces.IPromise TutorialIntroPrompt()
        {
            var currentRoundData = this._roundManager.GetCurrentRoundData();
            string roundDataWord = currentRoundData.Word;
            List<ITileController> trayTiles = this._elkoninBoxController.GetAllTilesInTray();
            int emptyIndex = trayTiles.IndexOf(null);
            List<ITileController> ansTiles = this._elkoninBoxController.GetCorrectAnswerTiles();
            // A Small answer tile is treated as a single letter; any other size uses the double
            // letter wording.
            var isSingle = (WordBirdConstants.TileSize)ansTiles[emptyIndex].Model.TileSize == WordBirdConstants.TileSize.Small;
            ITileController answerTile = ansTiles[emptyIndex];
            // Position of the answer tile among the draggable tiles, used to find its home parent
            // for the helping hand.
            int tileIndex = _draggableTiles.IndexOf(answerTile);
            string letter = answerTile.Model.TileValue;

            List<Func<Promises.V1.Interfaces.IPromise>> dialogSequence = new List<Func<Promises.V1.Interfaces.IPromise>>
            {
                () => {
                    SetTilesLookAt(null);
                    // The empty slot is lit while the narrator says a letter is missing, then
                    // unlit when the slot-specific question is asked.
                    _elkoninBoxController.ToggleTrayLightVfx(emptyIndex, true);
                    return _audioManager.Play(NarratorVo.ALetterIsMissingShocked);
                },
                () => {
                    _elkoninBoxController.ToggleTrayLightVfx(emptyIndex, false);
                    const NarratorLetterSlotVoType goalAudioType = NarratorLetterSlotVoType.WhatsTheXLetter;
                    var voKeys = GetNarratorVoKeyForSlot(emptyIndex, goalAudioType, isSingle);
                    return _audioManager.Play(voKeys);
                },
                () => {
                    // Tiles turn toward the chickadee while it says the round word.
                    SetTilesLookAt(_chickadeeController.View.ChickadeeGameObject.transform);
                    _chickadeeController.View.ChickadeeAnimator.SetTrigger(WordBirdAnimationData.ChickadeeAnimationTriggers.TapClosed.ToString());
                    return _audioManager.Play(ChickadeeSoundKeys.Word, roundDataWord);
                },
                () => {
                    SetTilesLookAt(null);
                    _chickadeeController.View.ChickadeeAnimator.SetBool(WordBirdAnimationData.ChickadeeAnimationBools.Open.ToString(), false);
                    // The hand points at the answer tile's home position, followed by a short
                    // pause before the tile sounds out.
                    _helpingHandService.Show(_draggableTileParents[tileIndex].position);
                    return _waitPromiseService.Run(0.75f);
                },
                () => {
                    SetTilesLookAt(answerTile.View.RootObject.transform);
                    var phonemeString = answerTile.Model.SoundId;
                    // Slashes are removed only for the animation name; the raw sound id is still
                    // the audio key. Example: "/a/" animates as "a" but plays "/a/".
                    var phonemeStringStripped = phonemeString.Replace("/", "");
                    answerTile.PlayPhonemeAnimation(phonemeStringStripped);
                    return _audioManager.Play(PhonemeSoundKeys.Normal, phonemeString);
                },
                () => {
                    SetTilesLookAt(null);
                    _helpingHandService.Hide();
                    const NarratorLetterSlotVoType goalAudioType = NarratorLetterSlotVoType.ThatsTheXSound;
                    var audioKeys = GetNarratorVoKeyForSlot(emptyIndex, goalAudioType, isSingle);
                    return _audioManager.Play(audioKeys);
                },
                () => {
                    SetTilesLookAt(_chickadeeController.View.ChickadeeGameObject.transform);
                    _chickadeeController.View.ChickadeeAnimator.SetTrigger(WordBirdAnimationData.ChickadeeAnimationTriggers.TapClosed.ToString());
                    return _audioManager.Play(ChickadeeSoundKeys.Word, roundDataWord);
                },
            };

            // Say "U" and then "To the box"
            NarratorVo dragVoKey = isSingle ? NarratorVo.NowDragTheSingleLetterFormat : NarratorVo.NowDragTheDoubleLetterFormat;
            // A single letter is spoken in one formatted clip; a double letter uses the generic
            // drag clip followed by a clip that spells the letters.
            if (isSingle)
            {
                dialogSequence.Add(
                    () =>
                    {
                        SetTilesLookAt(null);
                        return _audioManager.Play(dragVoKey, letter);
                    });
            }
            else
            {
                dialogSequence.Add(
                    () =>
                    {
                        SetTilesLookAt(null);
                        return _audioManager.Play(dragVoKey);
                    });
                dialogSequence.Add(
                    () =>
                    {

                        return _audioManager.Play(NarratorVo.NormalLettersFormat, letter);
                    });
            }

            dialogSequence.Add(
                () =>
                {
                    return _audioManager.Play(NarratorVo.ToTheBox);
                });

            // Final step hands control to the player: the hand slides from the tile to the empty
            // slot, the answer tile becomes draggable, the state is recomputed to DragLetter, and
            // the timer resumes.
            dialogSequence.Add(
                () =>
                {
                    _helpingHandService.TweenFromTo(_draggableTileParents[tileIndex].position, _elkoninBoxController.GetTrayPositionForIndex(emptyIndex) , 0.5f, true);
                    answerTile.Model.Interactable = true;
                    CheckAndSetInactivityState();
                    _inactivityService.PauseTimer(false);
                    return Promises.V1.Core.Promise.Resolved();
                }
            );
            return PromiseUtilities.Sequence(dialogSequence);
        }

        /// <summary>
        /// Started from OnDragEnd after a correct placement. It says "now you have", sounds each
        /// answer tile in tray order with its animation, then explains the slider.
        /// </summary>
        private Promises.V1.Interfaces.IPromise TilePlacedPrompt()
        {
            List<ITileController> ansTiles = this._elkoninBoxController.GetCorrectAnswerTiles();
            List<Func<Promises.V1.Interfaces.IPromise>> dialogSequence = new List<Func<Promises.V1.Interfaces.IPromise>>
            {
                () => _audioManager.Play(NarratorVo.NowYouHave)
            };
            for (int i = 0; i < ansTiles.Count; i++)
            {
                // The tile and sound id are copied into locals inside the loop so each lambda
                // plays its own tile rather than the last one.
                ITileController tc = ansTiles[i];
                IWordBirdTileModel wbModel = (IWordBirdTileModel)tc.Model;
                string soundToPlay = wbModel.SoundId;
                dialogSequence.Add(() =>
                {
                    var vo = PhonemeSoundKeys.Normal;
                    var phonemeString = soundToPlay;
                    var phonemeStringStripped = phonemeString.Replace("/", "");
                    tc.PlayPhonemeAnimation(phonemeStringStripped);
                    return _audioManager.Play(vo, soundToPlay);
                });
            }
            dialogSequence.Add(() => _audioManager.Play(NarratorVo.LetsCheckOurAnswer));
            dialogSequence.Add(() => _audioManager.Play(NarratorVo.DragSliderAndBlendLettersOutLoud));
            dialogSequence.Add(() =>
            {
                // Resumes the timer paused in OnDragEnd, sets the state to PullSlider, shows the
                // hand sweeping across the slider's range, and makes the slider clickable so
                // OnSliderTouched can fire.
                _inactivityService.PauseTimer(false);
                CheckAndSetInactivityState();
                _helpingHandService.TweenFromTo(_birdHouseController.View.SliderLeftExtremePos.position, _birdHouseController.View.SliderRightExtremePos.position, 1f, true);
                _worldController.ToggleReadAloudUi(true);
                _birdHouseController.SetSliderInteractivityState(BirdhouseSliderInteractivityState.Clickable);
                return Promises.V1.Core.Promise.Resolved();
            });
            return PromiseUtilities.Sequence(dialogSequence);
        }

        /// <summary>
        /// Idle reminder for the DragLetter state. The timer is paused while it speaks and resumed
        /// by its last step, or by the cancel handler if it is interrupted.
        /// </summary>
        private Promises.V1.Interfaces.IPromise DragLetterTilePrompt()
        {
            _inactivityService.PauseTimer(true);
            List<ITileController> trayTiles = this._elkoninBoxController.GetAllTilesInTray();
            int emptyIndex = trayTiles.IndexOf(null);
            List<ITileController> ansTiles = this._elkoninBoxController.GetCorrectAnswerTiles();
            ITileController answerTile = ansTiles[emptyIndex];
            // Medium and larger tiles use the double letter wording. TutorialIntroPrompt uses the
            // opposite test (Small means single) to make the same choice.
            bool isMedium = (WordBirdConstants.TileSize)answerTile.Model.TileSize >= WordBirdConstants.TileSize.Medium;
            var letter = answerTile.Model.TileValue;

            List<Func<Promises.V1.Interfaces.IPromise>> dialogSequence = new List<Func<Promises.V1.Interfaces.IPromise>>();

            NarratorVo dragVoKey = isMedium ? NarratorVo.NowDragTheDoubleLetterFormat : NarratorVo.NowDragTheSingleLetterFormat;
            // The reminder is reported to analytics under the drag clip name before any audio
            // plays.
            _learningAnalyticsReporter.InactivityPrompt(dragVoKey.ToString());
            if (isMedium)
            {
                dialogSequence.Add(
                    () =>
                    {
                        return _audioManager.Play(dragVoKey);
                    });
                dialogSequence.Add(
                    () =>
                    {

                        return _audioManager.Play(NarratorVo.NormalLettersFormat, letter);
                    });
            }
            else
            {
                dialogSequence.Add(
                    () =>
                    {
                        return _audioManager.Play(dragVoKey,letter);
                    });
            }

            dialogSequence.Add(
                () =>
                {
                    return _audioManager.Play(NarratorVo.Here);
                });

            dialogSequence.Add(
                () =>
                {
                    _inactivityService.PauseTimer(false);
                    return Promises.V1.Core.Promise.Resolved();
                }
            );
            // Stored so ForceEnd can cancel it; this replaces the reference to any earlier
            // sequence held there.
            this._cancelableVoSequence = PromiseUtilities.Sequence(dialogSequence);
            // On cancel, the handler stops exactly the clips this branch queued, plus "here", and
            // resumes the timer that the sequence would otherwise have resumed.
            _cancelableVoSequence.CancelRequested += ( _, _) =>
            {
                if (isMedium)
                {
                    _audioManager.Stop(dragVoKey);
                    _audioManager.Stop(NarratorVo.NormalLettersFormat, letter);
                }
                else
                {
                    _audioManager.Stop(dragVoKey, letter);
                }
                _audioManager.Stop(NarratorVo.Here);
                _inactivityService.PauseTimer(false);
            };
            return this._cancelableVoSequence;
        }
    }
}
