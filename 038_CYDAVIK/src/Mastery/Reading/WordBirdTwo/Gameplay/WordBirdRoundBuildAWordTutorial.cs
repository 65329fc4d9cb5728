/*
 * Runs a guided tutorial round of a word-building game. After the pendulum is tapped, the intro
 * timelines play. Then, for each correct answer tile, a scripted sequence celebrates the tile,
 * names its letter and slot, moves the helping hand from the tile to its tray slot, and waits
 * until that tile is dropped. OnDragEnd resolves the per-tile promise that the sequence waits on.
 * After placement, phonemes play and the slider becomes clickable; touching it sweeps the slider
 * under the tiles and enables submit. The inactivity state, recomputed after each step, chooses
 * which hint plays and which audio is stopped, while ForceEnd sets a skip flag that later phases
 * check.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Audio;
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Chickadee;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld;
using CYDAVIK.Mastery.Timeline;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using UnityEngine;
using static CYDAVIK.Mastery.Reading.WordBirdTwo.GameData.WordBirdAnimationData;
using WordBirdConstants = CYDAVIK.Mastery.Reading.WordBirdTwo.GameData.WordBirdConstants;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay
{
    internal class WordBirdRoundBuildAWordTutorial : WordBirdRoundBase
    {
        /// <summary>
        /// Which step the child is on. InactivityCallback uses it to pick a hint, and
        /// InterruptInactivity uses it to pick which narration to stop.
        /// </summary>
        private enum InactivityState
        {
            Pendulum,
            DragLetter,
            PullSlider,
            SubmitReady
        }

        /// <summary>
        /// Written only by CheckAndSetInactivityState, so it reflects the state at the last call to
        /// that method rather than live game state.
        /// </summary>
        private InactivityState _inactivityState;

        /// <summary>
        /// Replaced with a new promise at the start of each tile's drag step. OnDragEnd resolves it
        /// when the interactable tile lands in the tray, which lets TutorialDragSequence move on to
        /// its next step.
        /// </summary>
        private IPromise _tutorialDragSequencePromise;
        /// <summary>
        /// Kept so ForceEnd can cancel the whole tutorial intro while it is still pending.
        /// </summary>
        private IPromise _tutorialIntroSequencePromise;
        /// <summary>
        /// Stays null until ForceEnd runs. RoundGameplay tests for null, while RoundIntro,
        /// RoundOutro and RoundCleanup test IsSkipped.
        /// </summary>
        private SkipBool _skipBool;

        public override void ForceEnd()
        {
            // The flag is set before anything else, so any phase method that runs after ForceEnd
            // takes its skip path.
            _skipBool = new SkipBool { IsSkipped = true };

            // Jumping the intro timelines to their end lets their completion promises settle
            // instead of waiting for playback to finish.
            if (_onCommonRoundIntroCompletePromise is { State: not PromiseState.Resolved })
            {
                _timelineManager.SkipTimelineToEnd(WordBirdConstants.TimelineKeys.RoundIntroBaseTutorial);
            }

            if (_onTileEntryRoundIntroCompletePromise is { State: not PromiseState.Resolved })
            {
                _timelineManager.SkipTimelineToEnd(WordBirdConstants.TimelineKeys.RoundIntroFrontTilesEnter);
            }

            // Stops whichever narration sequence is currently held as cancelable, which may be the
            // tutorial intro or a drag-letter hint.
            if (_cancelableVoSequence is { State: PromiseState.Pending })
            {
                _cancelableVoSequence.RequestCancel();
            }

            if (_tutorialIntroSequencePromise is { State: PromiseState.Pending })
            {
                _tutorialIntroSequencePromise.RequestCancel();
            }

            // Null entries are skipped. Every remaining tile is locked and its idle-break
            // animation loop is switched off.
            foreach (var tile in _draggableTiles)
            {
                if (tile is null)
                    continue;

                tile.Model.Interactable = false;
                SetTileIdleBreakSequencePromise(tile, false);
            }
            _chickadeeController.ToggleChickadeeIdleBreaks(false);

            // Resolving the pendulum and round-complete promises lets the waiting round flow
            // continue even if the child never acted.
            if (_onPendulumPressedPromise is { State: not PromiseState.Resolved })
            {
                _onPendulumPressedPromise.Resolve();
            }

            if (_onRoundCompletePromise is { State: not PromiseState.Resolved })
            {
                _onRoundCompletePromise.Resolve();
            }
        }

        protected override IPromise PendulumWait()
        {
            // The pendulum has not been pressed yet, so the state becomes Pendulum and the
            // inactivity hint repeats the tap prompt.
            CheckAndSetInactivityState();
            _inactivityService.SetupFeedbackCallback(InactivityCallback);

            _helpingHandService.Show(_birdHouseController.View.PendulumHelpingHandPos.position);
            _audioManager.Play(NarratorVo.TapHereToGetStarted);

            return base.PendulumWait();
        }


        protected override IPromise RoundIntro()
        {
            // On a skipped round no timeline plays and the intro counts as already done.
            if (_skipBool is { IsSkipped: true })
            {
                return Promise.Resolved();
            }

            // The promise returned by the base intro is not used; this method returns the promise
            // built from the two timelines started below.
            base.RoundIntro();

            SetupTiles(ElkoninBoxTrayMode.FreeForm);
            _birdHouseController.SetupSliderClickCallback(OnSliderTouched);

            var nonAnimatedTilesTimelineData = new TimelineMetadata
            {
                MuteList = new List<string>()
            };

            // With four or fewer draggable tiles, the timeline tracks named for the right outer
            // tile are muted for the tile-entry timeline.
            if (_draggableTiles.Count <= 4)
            {
                nonAnimatedTilesTimelineData.MuteList.Add("Tile Right Outer Transform");
                nonAnimatedTilesTimelineData.MuteList.Add("Tile Right Outer Animator");
            }

            var word = _roundManager.GetCurrentRoundData().Word;
            // Feeds the chickadee's elongated reading of the word and then its normal reading, in
            // that order, into the timeline clip named "Chick Speaks Words".
            var baseTimelineData = new TimelineMetadata
            {
                SettableAudioSourceSequences = new List<TimelineSettableAudioSourceSequence>
                {
                    new TimelineSettableAudioSourceSequence
                    {
                        ClipName = "Chick Speaks Words",
                        AudioClipSequence = new List<AudioClip>
                        {
                            _audioManager.GetAudioSource(ChickadeeSoundKeys.ElongatedWord, word).clip,
                            _audioManager.GetAudioSource(ChickadeeSoundKeys.Word, word).clip
                        }
                    }
                }
            };

            // Both timelines start at the same time. The sequence below only waits on their
            // promises one after the other, so the intro completes once both have settled.
            _onCommonRoundIntroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.RoundIntroBaseTutorial, baseTimelineData);
            _onTileEntryRoundIntroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.RoundIntroFrontTilesEnter, nonAnimatedTilesTimelineData);

            return PromiseUtilities.Sequence(new List<Func<IPromise>>()
            {
                () => _onCommonRoundIntroCompletePromise,
                () => _onTileEntryRoundIntroCompletePromise
            });
        }

        /// <summary>
        /// Registered in RoundIntro as the slider click callback. TilesPlacedPrompt makes the
        /// slider clickable once all tiles are in the tray.
        /// </summary>
        private void OnSliderTouched()
        {
            _helpingHandService.Hide();
            InterruptInactivity();
            _inactivityService.PauseTimer(true);

            var trayTiles = _elkoninBoxController.GetAllTilesInTray();
            // Reads the last tray entry, so the tray must hold at least one tile.
            var lastTileInTray = trayTiles[trayTiles.Count - 1];

            var word = _roundManager.GetCurrentRoundData().Word;

            // The slider is made non-interactive first so that a second touch cannot start the
            // sweep again.
            _birdHouseController.SetSliderInteractivityState(BirdhouseSliderInteractivityState.NoInteraction);

            _birdHouseController.ToggleSliderGlow(true);

            Transform sliderTransform = _birdHouseController.View.SliderAnimator.transform;
            Vector3 sliderPosition = sliderTransform.position;
            // Targets the right edge of the last tray tile: its centre x plus half its collider
            // width. For example, a centre x of 2.0 and a collider width of 1.0 give a target x of
            // 2.5. The slider keeps its own y and z.
            Vector3 targetPos = new Vector3(
                lastTileInTray.View.RootObject.transform.position.x + lastTileInTray.View.Collider.size.x / 2,
                sliderPosition.y,
                sliderPosition.z
            );

            NarratorVo voKey = NarratorVo.NarrWordElongatedFormat;
            // The sweep, the tile tracking and the elongated word narration all use this clip's
            // length, so they finish together.
            float duration = _audioManager.GetSoundClipDuration(voKey, word);

            var sequenceMethods = new List<Func<IPromise>>()
            {
                () =>
                {
                    sliderTransform.DOMove(targetPos, duration);
                    // Tracks the slider across tray slots 0 through the last index over the same
                    // duration as the sweep.
                    _elkoninBoxController.TrackSliderPosition(duration, 0, trayTiles.Count - 1);
                    return _audioManager.Play(voKey, word);
                },
                () =>
                {
                    // Runs after the elongated narration finishes. It hides the read-aloud UI,
                    // removes the glow, returns the slider to its start and tweens the tiles back
                    // to their tray positions.
                    _worldController.ToggleReadAloudUi(false);
                    _birdHouseController.ToggleSliderGlow(false);
                    _birdHouseController.ResetSliderPosition();
                    _elkoninBoxController.TweenTilesToTrayPositions(WordBirdConstants.TileRepositionDuration, 0);

                    return _audioManager.Play(NarratorVo.WeGotIt);
                },
                () => _waitPromiseService.Run(0.5f),
                () => _audioManager.Play(NarratorVo.TapTheCheckmark),
                () =>
                {
                    // Final step: resumes the inactivity timer, points the hand at the submit
                    // button and enables it. The state then recomputes, becoming SubmitReady if
                    // the tray is full and the submit button reports active.
                    _inactivityService.PauseTimer(false);

                    _helpingHandService.Show(_birdHouseController.View.SubmitButtonHelpingHandPos.position);
                    _birdHouseController.ToggleSubmitButtonInteractivity(true);
                    CheckAndSetInactivityState();
                    return Promise.Resolved();
                },
            };

            // The sequence's promise is not returned or stored, so it cannot be cancelled through
            // _cancelableVoSequence.
            PromiseUtilities.Sequence(sequenceMethods);
        }

        protected override IPromise RoundGameplay()
        {
            // Runs only when ForceEnd has never been called. It resets the tile animators, turns
            // idle breaks on and starts the scripted tutorial.
            if (_skipBool is null)
            {
                foreach (var tile in _draggableTiles)
                {
                    tile.View.TileAnimator.SetTrigger(WordBirdTileAnimationTriggers.Reset.ToString());
                    SetTileIdleBreakSequencePromise(tile, true);
                }

                _chickadeeController.ToggleChickadeeIdleBreaks(true);
                _tutorialIntroSequencePromise = TutorialIntroPrompt();
                // The same promise is kept in both fields so ForceEnd can cancel it through either
                // check.
                _cancelableVoSequence = _tutorialIntroSequencePromise;
            }

            // The round ends only when this promise resolves; ForceEnd resolves it directly.
            return _onRoundCompletePromise;
        }

        protected override void OnSubmitPressed()
        {
            // Hides the hint and the submit button is disabled before the answer is recorded, so a
            // second press cannot add another attempt.
            _helpingHandService.Hide();
            InterruptInactivity();
            _birdHouseController.ToggleSubmitButtonInteractivity(false);
            AddAttemptedAnswer();
            CheckAnswerCorrectness();
        }

        protected override IPromise RoundOutro()
        {
            if (_skipBool is { IsSkipped: true })
            {
                return Promise.Resolved();
            }

            return base.RoundOutro();
        }

        /// <summary>
        /// On a skipped round, the world is snapped to its end state before base cleanup runs. The
        /// pending tile goes to the score tree, the score tree is hidden, the camera cuts to
        /// pulled-out with a zero-length cross fade, the cuckoo moves out of sight and idles, and
        /// the birdhouse doors close.
        /// </summary>
        protected override IPromise RoundCleanup()
        {
            if (_skipBool is { IsSkipped: true })
            {
                if (_tileForScoreTree is not null)
                {
                    _scoreTreeController.AddTileToScoreTree(_tileForScoreTree);
                }

                _worldController.ToggleScoreTree(false);
                _worldController.View.WorldCameraAnimator.SetBool(WorldCameraAnimationBools.In.ToString(), false);
                _worldController.View.WorldCameraAnimator.CrossFadeInFixedTime(WorldCameraAnimationStates.PulledOut.ToString(), 0);

                _cuckooController.View.RootObject.transform.position = _worldController.View.OutOfSightTransform.position;
                _cuckooController.View.CuckooAnimator.CrossFadeInFixedTime(CuckooAnimationStates.Idle_In.ToString(), 0);

                _birdHouseController.View.BirdHouseAnimator.CrossFadeInFixedTime(BirdHouseAnimationStates.DoorsClosed.ToString(), 0);
            }

            return base.RoundCleanup();
        }

        protected override void OnDragEnd(ITileController tileController, DraggableEventArgs args)
        {
            // Clears any look-at target set during narration.
            SetTilesLookAt(null);

            if (_elkoninBoxController.TileWithinTrayDropZone(tileController))
            {
                // Only the tile that TutorialDragSequence made interactable is accepted. Any other
                // tile dropped in the zone is just logged with "answer_box".
                if (tileController.Model.Interactable)
                {
                    // The first empty slot is found before PlaceWafbTile fills it, so the light
                    // turned off is the one on the slot being filled.
                    int trayIndex = _elkoninBoxController.GetAllTilesInTray().IndexOf(null);
                    _elkoninBoxController.ToggleTrayLightVfx(trayIndex, false);

                    _helpingHandService.Hide();
                    _elkoninBoxController.PlaceWafbTile(tileController, args);
                    tileController.Model.Interactable = false;
                    // The timer is restarted and kept paused, because narration continues and the
                    // next drag step unpauses it.
                    _inactivityService.RestartTimer();
                    _inactivityService.PauseTimer(true);
                    // Lets the waiting TutorialDragSequence step complete.
                    _tutorialDragSequencePromise.Resolve();
                }
                else
                {
                    _learningAnalyticsReporter.DragEnd(
                        args.PointerEventData.position,
                        tileController.Model.AnalyticsTag,
                        tileController.Model.TileValue,
                        "answer_box");
                }
            }
            else
            {
                // Drops outside the tray are logged as "ground". The active tile jumps back to its
                // parent position, chosen by its model index.
                _learningAnalyticsReporter.DragEnd(
                    args.PointerEventData.position,
                    tileController.Model.AnalyticsTag,
                    tileController.Model.TileValue,
                    "ground");

                if (tileController.Model.Interactable)
                {
                    tileController.JumpToPosition(_draggableTileParents[tileController.Model.Index].position, WordBirdConstants.TileJumpPower, WordBirdConstants.TileJumpDuration);
                }
            }

            CheckAndSetInactivityState();
        }

        public override void CheckAndSetInactivityState()
        {
            // Checks run in priority order. If the pendulum is not pressed, the state is Pendulum.
            // If the tray is full, it is SubmitReady when submit is active and PullSlider
            // otherwise. If the tray is not full, it is DragLetter. For example, with the pendulum
            // pressed and two of three slots filled, the state is DragLetter.
            if (_onPendulumPressedPromise.State != PromiseState.Resolved)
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

        public override void InterruptInactivity()
        {
            // Stops the narration that belongs to the current state. DragLetter has no case here,
            // so only the base handling runs for it.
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

        protected override IPromise InactivityCallback()
        {
            // Each case returns the hint's promise and, except DragLetter (which logs inside
            // DragLetterTilePrompt), first reports the narration key name to analytics.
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
        /// Builds the full tutorial as one sequence. It plays an intro line, then one drag step per
        /// correct tile in slot order, then hides the hand and waits half a second, then runs the
        /// placed-tiles prompt.
        /// </summary>
        private IPromise TutorialIntroPrompt()
        {
            var correctTiles = _elkoninBoxController.GetCorrectAnswerTiles();

            List<Func<IPromise>> methods = new List<Func<IPromise>>
            {
                () => _audioManager.Play(NarratorVo.YouCanBuildTheWholeWord)
            };

            for (int i = 0; i < correctTiles.Count; i++)
            {
                // A per-iteration copy is needed because a C# for-loop variable is shared by all
                // iterations. Lambdas capturing i directly would all see its final value.
                var tileIndex = i;
                methods.Add(() => TutorialDragSequence(tileIndex));
            }

            methods.Add(() =>
            {
                _helpingHandService.Hide();
                return _waitPromiseService.Run(0.5f);
            });
            methods.Add(TilesPlacedPrompt);

            return PromiseUtilities.Sequence(methods);
        }

        private IPromise TutorialDragSequence(int index)
        {
            List<Func<IPromise>> methods = new List<Func<IPromise>>();

            var word = _roundManager.GetCurrentRoundData().Word;
            List<ITileController> correctAnswerTiles = _elkoninBoxController.GetCorrectAnswerTiles();
            ITileController correctTileController = correctAnswerTiles[index];
            // Tiles of Medium size or larger use the plain-format letter narration, and the slot
            // lines are fetched with the flag false. Smaller tiles use the plain-letter format
            // with the flag true.
            bool useMediumLetterVo = (WordBirdConstants.TileSize)correctTileController.Model.TileSize >= WordBirdConstants.TileSize.Medium;
            NarratorVo letterKey = useMediumLetterVo ? NarratorVo.NormalLettersFormat : NarratorVo.PlainLetterFormat;
            NarratorVo isTheLetterVo = GetNarratorVoKeyForSlot(index, NarratorLetterSlotVoType.IsTheXLetter, !useMediumLetterVo);
            NarratorVo dragItVoKey = GetNarratorVoKeyForSlot(index, NarratorLetterSlotVoType.DragItToTheXSlot, !useMediumLetterVo);

            methods.Add(() =>
            {
                // A new promise is created in the first step, so OnDragEnd always resolves the
                // promise of the tile currently being taught.
                _tutorialDragSequencePromise = new Promise();

                _inactivityService.RestartTimer();
                // The timer stays paused while the scripted narration plays.
                _inactivityService.PauseTimer(true);

                // Every tile is locked here; only the correct tile is unlocked later in the fifth
                // step.
                ToggleDraggableTilesInteractivity(false);
                _elkoninBoxController.ToggleTrayTileInteractivity(false);

                correctTileController.View.TileAnimator.SetBool(WordBirdTileAnimationBools.Celebrate.ToString(), true);

                // The dance sound is started without waiting for it. Only the letter narration's
                // promise decides when this step ends.
                _audioManager.PlayWithDelays(SoundEffects.CafbTileDance, delay: 0.35f, waitAfter: 0.25f);
                return _audioManager.PlayWithDelays(letterKey, correctTileController.Model.TileValue, delay: 0.1f, waitAfter: 0.25f);
            });
            methods.Add(() =>
            {
                correctTileController.View.TileAnimator.SetBool(WordBirdTileAnimationBools.Celebrate.ToString(), false);
                return _audioManager.Play(isTheLetterVo);
            });
            methods.Add(() =>
            {
                _chickadeeController.View.ChickadeeAnimator.SetTrigger(ChickadeeAnimationTriggers.TapClosed.ToString());
                SetTilesLookAt(_chickadeeController.View.ChickadeeGameObject.transform);
                return _audioManager.Play(ChickadeeSoundKeys.Word, word);
            });
            methods.Add(() =>
            {
                _elkoninBoxController.ToggleTrayLightVfx(index, true);
                SetTilesLookAt(null);
                return _audioManager.Play(dragItVoKey);
            });
            methods.Add(() =>
            {
                // The hand slides over half a second from the tile's start position to the tray
                // slot for this index.
                var draggableTileIndex = _draggableTiles.IndexOf(correctTileController);
                _helpingHandService.TweenFromTo(
                    _draggableTileParents[draggableTileIndex].position,
                    _elkoninBoxController.GetTrayPositionForIndex(index),
                    0.5f);

                // The tray is not full yet, so the state becomes DragLetter before the tile is
                // unlocked and the timer resumes.
                CheckAndSetInactivityState();
                correctTileController.Model.Interactable = true;
                _inactivityService.PauseTimer(false);
                // This step blocks until the child drops the tile into the tray.
                return _tutorialDragSequencePromise;
            });
            methods.Add(() =>
            {
                _helpingHandService.Hide();
                return Promise.Resolved();
            });
            return PromiseUtilities.Sequence(methods);
        }

        /// <summary>
        /// After placement, every tray slot is lit and the child hears "now you have". Each correct
        /// tile's phoneme then plays in order, followed by two instruction lines, and finally the
        /// slider is enabled.
        /// </summary>
        private IPromise TilesPlacedPrompt()
        {
            var correctTiles = _elkoninBoxController.GetCorrectAnswerTiles();

            List<Func<IPromise>> methods = new List<Func<IPromise>>()
            {
                () =>
                {
                    var tiles = _elkoninBoxController.GetAllTilesInTray();
                    for (var i = 0; i < tiles.Count; i++)
                    {
                        _elkoninBoxController.ToggleTrayLightVfx(i, true);
                    }

                    return _audioManager.Play(NarratorVo.NowYouHave);
                }
            };

            for (int i = 0; i < correctTiles.Count; i++)
            {
                // Per-iteration copies so each lambda plays its own tile's phoneme.
                var tc = correctTiles[i];

                var model = (IWordBirdTileModel)tc.Model;
                var soundId = model.SoundId;

                methods.Add(() =>
                {
                    var sound = PhonemeSoundKeys.Normal;
                    // Slashes are removed for the animation name, while the audio lookup uses the
                    // raw SoundId; for example, "/a/" becomes "a".
                    var sound2 = soundId.Replace("/", "");

                    tc.PlayPhonemeAnimation(sound2);

                    return _audioManager.Play(sound, soundId);
                });
            }

            methods.Add(() => _audioManager.Play(NarratorVo.LetsCheckOurAnswer));
            methods.Add(() => _audioManager.Play(NarratorVo.DragSliderAndBlendLettersOutLoud));
            methods.Add(() =>
            {
                // Resumes the timer and recomputes the state, which becomes PullSlider when the
                // tray is full and submit is not yet active. The hand then sweeps from the
                // slider's left extreme to its right over one second.
                _inactivityService.PauseTimer(false);
                CheckAndSetInactivityState();
                _helpingHandService.TweenFromTo(
                    _birdHouseController.View.SliderLeftExtremePos.position,
                    _birdHouseController.View.SliderRightExtremePos.position,
                    1f);

                _worldController.ToggleReadAloudUi(true);
                _birdHouseController.SetSliderInteractivityState(BirdhouseSliderInteractivityState.Clickable);


                return Promise.Resolved();
            });

            return PromiseUtilities.Sequence(methods);
        }

        /// <summary>
        /// Hint for the DragLetter state, which is set only when the tray is not full. The first
        /// empty slot therefore exists and selects the correct tile expected there.
        /// </summary>
        private IPromise DragLetterTilePrompt()
        {
            // The timer is paused while the hint plays. It is resumed by the last step or by the
            // cancel handler.
            _inactivityService.PauseTimer(true);
            var tiles = _elkoninBoxController.GetAllTilesInTray();
            var unfilledIndex = tiles.IndexOf(null);

            List<ITileController> correctAnswerTiles = _elkoninBoxController.GetCorrectAnswerTiles();
            ITileController correctTileController = correctAnswerTiles[unfilledIndex];

            var useMediumLetterVo = (WordBirdConstants.TileSize)correctTileController.Model.TileSize >= WordBirdConstants.TileSize.Medium;
            var letter = correctTileController.Model.TileValue;

            List<Func<IPromise>> methods = new List<Func<IPromise>>();
            NarratorVo dragVoKey = useMediumLetterVo ? NarratorVo.DragTheTwoLetters : NarratorVo.DragTheLetter;
            _learningAnalyticsReporter.InactivityPrompt(dragVoKey.ToString());

            // Medium-or-larger tiles get a "two letters" line followed by the letters as a
            // separate clip. Smaller tiles get one line with the letter passed in.
            if (useMediumLetterVo)
            {
                methods.Add(() => _audioManager.Play(dragVoKey));
                methods.Add(() => _audioManager.Play(NarratorVo.NormalLettersFormat, letter));
            }
            else
            {
                methods.Add(() => _audioManager.Play(dragVoKey, letter));
            }

            methods.Add(() => _audioManager.Play(NarratorVo.Here));
            methods.Add(() =>
            {
                _inactivityService.PauseTimer(false);
                return Promise.Resolved();
            });

            // Stored as the cancelable sequence. The cancel handler stops exactly the clips this
            // hint can be playing and also resumes the timer, the same way the final step does.
            _cancelableVoSequence = PromiseUtilities.Sequence(methods);
            _cancelableVoSequence.CancelRequested += (_, _) =>
            {
                if (useMediumLetterVo)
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

            return _cancelableVoSequence;
        }
    }
}
