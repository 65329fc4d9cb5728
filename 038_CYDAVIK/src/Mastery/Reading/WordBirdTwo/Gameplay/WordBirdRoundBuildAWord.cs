/*
 * Overrides the base round's phases for a build-a-word round. RoundIntro plays two timelines,
 * RoundGameplay unlocks the tiles and slider and returns the round-complete promise,
 * OnSubmitPressed records the attempt and checks it, and a wrong answer reopens interaction.
 * ForceEnd sets _skipBool, skips unfinished timelines, cancels voice-over, freezes the tiles and
 * resolves the pending promises. The later phases then short-circuit: RoundIntro and RoundOutro
 * resolve at once, RoundGameplay returns the already-resolved promise, and RoundCleanup snaps the
 * world into its end pose. CheckAndSetInactivityState works out which step the learner is on, and
 * InactivityCallback plays and reports the prompt for that step.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Audio;
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Timeline;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using static CYDAVIK.Mastery.Reading.WordBirdTwo.GameData.WordBirdAnimationData;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay
{
    /// <summary>
    /// Build-a-word round: the learner drags the letter tiles into the empty tray in any order,
    /// blends with the slider and submits; right when the tray spells the round's word.
    /// </summary>
    internal class WordBirdRoundBuildAWord : WordBirdRoundBase
    {
        /// <summary>
        /// The learner's current step; it chooses the inactivity prompt.
        /// </summary>
        private enum InactivityState
        {
            Pendulum,
            DragLetter,
            PullSlider,
            SubmitReady
        }

        private InactivityState _inactivityState;
        /// <summary>
        /// Null until ForceEnd; once set, the later phases take their skip paths.
        /// </summary>
        private SkipBool _skipBool;

        public override void ForceEnd()
        {
            // Set first, so any phase running after this call sees the skip.
            _skipBool = new SkipBool { IsSkipped = true };

            // Only timelines whose promises are still unresolved are skipped; a null promise fails
            // the pattern and is left alone.
            if (_onCommonRoundIntroCompletePromise is { State: not PromiseState.Resolved })
            {
                _timelineManager.SkipTimelineToEnd(WordBirdConstants.TimelineKeys.RoundIntroBase);
            }

            if (_onTileEntryRoundIntroCompletePromise is { State: not PromiseState.Resolved })
            {
                _timelineManager.SkipTimelineToEnd(WordBirdConstants.TimelineKeys.RoundIntroFrontTilesEnter);
            }

            if (_cancelableVoSequence is { State: PromiseState.Pending })
            {
                _cancelableVoSequence.RequestCancel();
            }

            foreach (var tile in _draggableTiles)
            {
                // Null entries are skipped.
                if (tile is null)
                    continue;

                tile.Model.Interactable = false;
                SetTileIdleBreakSequencePromise(tile, false);
            }
            _chickadeeController.ToggleChickadeeIdleBreaks(false);

            // Resolving these lets the base flow waiting on them go on to the later phases, which
            // then see _skipBool and skip.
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
            // The state is computed before the callback is registered, so the first prompt fits.
            // Before the pendulum is pressed this gives Pendulum.
            CheckAndSetInactivityState();
            _inactivityService.SetupFeedbackCallback(InactivityCallback);
            return base.PendulumWait();
        }

        protected override IPromise RoundIntro()
        {
            if (_skipBool is { IsSkipped: true })
            {
                return Promise.Resolved();
            }

            // The base intro's promise is dropped; the returned promise waits on this round's two
            // timelines instead.
            base.RoundIntro();
            SetupTiles(ElkoninBoxTrayMode.FreeForm);

            var tileEntryMetadata = new TimelineMetadata { MuteList = new List<string>() };
            // With 4 or fewer tiles, both fifth-tile tracks of the entry timeline are muted; with
            // 5 tiles, neither is.
            if (_draggableTiles.Count <= 4)
            {
                tileEntryMetadata.MuteList.Add(WordBirdConstants.TimelineMuteKey_FifthDraggableTileTransform);
                tileEntryMetadata.MuteList.Add(WordBirdConstants.TimelineMuteKey_FifthDraggableTileAnimation);
            }

            // The round's word is fetched so the chickadee's line can speak it: its clip fills the
            // settable sequence named below.
            var word = _roundManager.GetCurrentRoundData().Word;
            // Mutes all three boss and isolate variant tracks of the shared intro timeline for
            // this round type.
            var commonRoundMetadata = new TimelineMetadata
            {
                MuteList = new List<string>
                {
                    WordBirdConstants.TimelineMuteKey_GameRoundIntroBaseBossFirstRound,
                    WordBirdConstants.TimelineMuteKey_GameRoundIntroBaseBossOtherRounds,
                    WordBirdConstants.TimelineMuteKey_GameRoundIntroBaseIsolateRounds
                },
                SettableAudioSourceSequences = new List<TimelineSettableAudioSourceSequence>
                {
                    new TimelineSettableAudioSourceSequence
                    {
                        ClipName = WordBirdConstants.SettableChickadeeSequenceClipName,
                        AudioClipSequence = new List<AudioClip>
                        {
                            _audioManager.GetAudioSource(ChickadeeSoundKeys.Word, word).clip
                        }
                    }
                }
            };

            // Both timelines start at once. The Sequence only waits on their promises in turn, so
            // the intro resolves when both have finished.
            _onCommonRoundIntroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.RoundIntroBase, commonRoundMetadata, true);
            _onTileEntryRoundIntroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.RoundIntroFrontTilesEnter, tileEntryMetadata, true);

            return PromiseUtilities.Sequence(new List<Func<IPromise>>
            {
                () => _onCommonRoundIntroCompletePromise,
                () => _onTileEntryRoundIntroCompletePromise
            });
        }

        protected override IPromise RoundGameplay()
        {
            // Any non-null skip returns the resolved promise without unlocking input.
            if (_skipBool != null)
            {
                return _onRoundCompletePromise;
            }

            EnableInteraction();
            foreach (var tile in _draggableTiles)
            {
                // Each tile's animator is reset before its idle breaks are switched on.
                tile.View.TileAnimator.SetTrigger(WordBirdTileAnimationTriggers.Reset.ToString());
                SetTileIdleBreakSequencePromise(tile, true);
            }
            _chickadeeController.ToggleChickadeeIdleBreaks(true);
            // Computed after input is unlocked, so the first prompt matches the opened round.
            CheckAndSetInactivityState();
            return _onRoundCompletePromise;
        }

        protected override void OnSubmitPressed()
        {
            // Prompts stop and submit is locked so a second press can't submit again while this
            // one is being checked. The attempt is recorded before it is checked.
            InterruptInactivity();
            _birdHouseController.ToggleSubmitButtonInteractivity(false);
            AddAttemptedAnswer();
            CheckAnswerCorrectness();
        }

        /// <summary>
        /// After a wrong answer the learner builds again with the same tiles.
        /// </summary>
        protected override IPromise ResumeGameplayWafb1()
        {
            // The same tiles stay in play: input is unlocked and the state recomputed, then the
            // returned promise is the narrator's line.
            EnableInteraction();
            CheckAndSetInactivityState();
            return _audioManager.Play(NarratorVo.YouCanBuildTheWholeWord);
        }

        protected override IPromise ResumeGameplayWafb2()
        {
            // A second wrong answer is handled the same way as the first.
            return ResumeGameplayWafb1();
        }

        protected override IPromise RoundOutro()
        {
            if (_skipBool is { IsSkipped: true })
            {
                return Promise.Resolved();
            }

            return base.RoundOutro();
        }

        protected override IPromise RoundCleanup()
        {
            if (_skipBool is { IsSkipped: true })
            {
                // When skipped, the tile meant for the score tree is added directly. Camera,
                // cuckoo and bird house are then set to their end states with zero-length
                // crossfades, which jump at once, before the base cleanup runs.
                if (_tileForScoreTree is not null)
                {
                    _scoreTreeController.AddTileToScoreTree(_tileForScoreTree);
                }

                _worldController.ToggleScoreTree(false);
                _worldController.View.WorldCameraAnimator.SetBool(WorldCameraAnimationBools.In.ToString(), false);
                _worldController.View.WorldCameraAnimator.CrossFadeInFixedTime(WorldCameraAnimationStates.PulledOut.ToString(), 0f);
                // The cuckoo is moved to the out-of-sight point before its idle state is set.
                _cuckooController.View.RootObject.transform.position = _worldController.View.OutOfSightTransform.position;
                _cuckooController.View.CuckooAnimator.CrossFadeInFixedTime(CuckooAnimationStates.Idle_In.ToString(), 0f);
                _birdHouseController.View.BirdHouseAnimator.CrossFadeInFixedTime(BirdHouseAnimationStates.DoorsClosed.ToString(), 0f);
            }

            return base.RoundCleanup();
        }

        public override void CheckAndSetInactivityState()
        {
            // Order matters: pendulum first, then tray fullness, then submit. A full tray with an
            // inactive submit button means the slider still has to be pulled, so the state is
            // PullSlider.
            if (_onPendulumPressedPromise.State != PromiseState.Resolved)
            {
                _inactivityState = InactivityState.Pendulum;
            }
            else if (!_elkoninBoxController.IsTrayFull())
            {
                _inactivityState = InactivityState.DragLetter;
            }
            else
            {
                _inactivityState = _birdHouseController.IsSubmitButtonActive() ? InactivityState.SubmitReady : InactivityState.PullSlider;
            }
        }

        protected override IPromise InactivityCallback()
        {
            NarratorVo prompt;
            switch (_inactivityState)
            {
                case InactivityState.Pendulum:
                    // Only the pendulum prompt also shows the helping hand.
                    _helpingHandService.Show(_birdHouseController.View.PendulumHelpingHandPos.position, true);
                    prompt = NarratorVo.TapHere;
                    break;
                case InactivityState.PullSlider:
                    prompt = NarratorVo.DragSliderAndBlendOutLoudToCheckAnswer;
                    break;
                case InactivityState.SubmitReady:
                    prompt = NarratorVo.TapTheCheckmark;
                    break;
                // Covers DragLetter.
                default:
                    prompt = NarratorVo.DragTheLettersThatStandForThoseSoundsToTheBox;
                    break;
            }

            // The prompt is reported by its enum name before its voice-over plays.
            _learningAnalyticsReporter.InactivityPrompt(prompt.ToString());
            return _audioManager.Play(prompt);
        }

        private void EnableInteraction()
        {
            // Unlocks the loose tiles, the slider (with response), the tray's slider response, the
            // tray tiles and the chickadee.
            ToggleDraggableTilesInteractivity(true);
            _birdHouseController.SetSliderInteractivityState(BirdhouseSliderInteractivityState.DraggableWithResponse);
            _elkoninBoxController.ToggleSliderTrayResponse(true);
            _elkoninBoxController.ToggleTrayTileInteractivity(true);
            _chickadeeController.ToggleChickadeeInteractivity(true);
        }
    }
}
