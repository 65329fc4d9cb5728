/*
 * Runs one boss round of the word bird puzzle, from the pendulum tap through the intro timelines,
 * tile dragging and submitting, to an outro and cleanup. The base class calls the overridden steps
 * in turn. RoundGameplay holds the flow open until _onRoundCompletePromise is resolved, and
 * RoundOutro then picks the CAFB outro when exactly one answer was tried and the WAFB outro
 * otherwise. ForceEnd sets _skipBool, which makes the intro, outro and cleanup take short paths.
 * Idle hints are chosen from _inactivityState, and each running hint is stored in
 * _cancelableVoSequence so that it can be cancelled. From the second wrong attempt on, dragging
 * changes to a guided WAFB2 mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Chickadee;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Cuckoo;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld;
using CYDAVIK.Mastery.Timeline;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Audio = CYDAVIK.Mastery.Reading.WordBirdTwo.Audio;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay
{
    /// <summary>
    /// Manages the functionality for the main puzzle gameplay loop
    /// </summary>
    internal class WordBirdRoundBoss : WordBirdRoundBase
    {
        /// <summary>
        /// Selects which idle hint InactivityCallback plays and which audio InterruptInactivity
        /// stops. Only Wafb2TapSubmit is set outside CheckAndSetInactivityState, by the last step
        /// of Wafb2BlendingSequence.
        /// </summary>
        enum InactivityState
        {
            Pendulum,
            DragWord,
            DragWordWafb1,
            SubmitReady,
            Wafb2Sequence,
            Wafb2TapSubmit
        }

        private InactivityState _inactivityState; // Saves the current state of inactivity interaction hint
        /// <summary>
        /// Returned by the last step of ResumeGameplayWafb2. It is resolved either when the drag
        /// prompt finishes or when that prompt is cancelled, so the round continues in both cases.
        /// </summary>
        private IPromise _wafb2CancelablePromise;
        /// <summary>
        /// Stays null until ForceEnd runs. RoundGameplay tests only for null, while the intro,
        /// outro and cleanup test IsSkipped, so the flag is both a "was forced" marker and a skip
        /// switch.
        /// </summary>
        private SkipBool _skipBool;

        /// <summary>
        /// Stops the round at any point and leaves it in a state where the remaining steps can
        /// finish at once. It skips unfinished timelines, cancels any hint, locks every tile and
        /// resolves the promises the flow may be waiting on.
        /// </summary>
        public override void ForceEnd()
        {
            // This is set first so that any step that runs because of the resolutions below
            // already sees the skip and returns early.
            _skipBool = new SkipBool(){IsSkipped = true};
            
            
            // Complete timeline here.
            if (_onCommonRoundIntroCompletePromise != null && _onCommonRoundIntroCompletePromise.State != PromiseState.Resolved)
            {
                // The timeline is skipped only while its promise is unresolved, so an intro that
                // has already played is not replayed or cut.
                _timelineManager.SkipTimelineToEnd(WordBirdConstants.TimelineKeys.RoundIntroBase);
            }
            if (_onTileEntryRoundIntroCompletePromise != null && _onTileEntryRoundIntroCompletePromise.State != PromiseState.Resolved)
            {
                _timelineManager.SkipTimelineToEnd(WordBirdConstants.TimelineKeys.RoundIntroBossTilesEnter);
            }
            
            // Cancelling fires the sequence's CancelRequested handler, which stops its audio and
            // unpauses the inactivity timer.
            if (_cancelableVoSequence != null && _cancelableVoSequence.State == PromiseState.Pending)
            {
                _cancelableVoSequence.RequestCancel();
            }

            // Entries can be null because CafbRoundOutro replaces the scored tile with null.
            foreach (var tileController in _draggableTiles)
            {
                if (tileController == null)
                    continue;
                
                tileController.Model.Interactable = false;
                SetTileIdleBreakSequencePromise(tileController, false);
            }
                
            // Resolving the pendulum promise releases a round that is still waiting for the first
            // tap.
            if(_onPendulumPressedPromise != null && _onPendulumPressedPromise.State != PromiseState.Resolved)
                _onPendulumPressedPromise.Resolve();
            
            // RoundGameplay returns this promise, so resolving it lets the flow reach RoundOutro,
            // which then sees the skip flag.
            if(_onRoundCompletePromise != null && _onRoundCompletePromise.State != PromiseState.Resolved)
                _onRoundCompletePromise.Resolve();
        }

        /// <summary>
        /// Sets the Pendulum idle state and registers the hint callback before the base wait
        /// starts, so an idle player gets the tap prompt.
        /// </summary>
        protected override IPromise PendulumWait()
        {
            CheckAndSetInactivityState();

            // Assign inactivity callback
            _inactivityService.SetupFeedbackCallback(InactivityCallback);

            // Only the first round (index 0) shows the pointing hand and the longer "tap here to
            // get started" line. Later rounds rely on the idle prompt.
            if (_roundManager.CurrentRoundIndex == 0)
            {
                _helpingHandService.Show(_birdHouseController.View.PendulumHelpingHandPos.position, true);
                _audioManager.Play(Audio.NarratorVo.TapHereToGetStarted);
            }

            return base.PendulumWait();
        }
        
        /// <summary>
        /// Plays the base intro timeline and the boss tile entry timeline together, with tiles set
        /// up locked, and resolves when both are complete.
        /// </summary>
        protected override IPromise RoundIntro()
        {
            // After ForceEnd the intro is skipped entirely, and the tiles are not set up.
            if (_skipBool != null && _skipBool.IsSkipped)
            {
                return Promise.Resolved();
            }
            
            // The base intro's returned promise is not awaited here. Only the two timelines below
            // decide when the intro ends.
            base.RoundIntro();
            SetupTiles(ElkoninBoxTrayMode.Locked);
            
            var word = _roundManager.GetCurrentRoundData().Word;
            
            var timelineMetadata = new TimelineMetadata();

            // Timeline tracks named here are silenced. Round 0 mutes the other-rounds boss voice
            // track, and later rounds mute the round 1 track. The isolate and build tracks are
            // muted in both cases.
            timelineMetadata.MuteList = new List<string>();
            if (_roundManager.CurrentRoundIndex == 0)
            {
                timelineMetadata.MuteList.Add("VO Boss Other Rounds");
                timelineMetadata.MuteList.Add("VO Isolate Rounds");
                timelineMetadata.MuteList.Add("VO Build Rounds");
            }
            else
            {
                timelineMetadata.MuteList.Add("VO Boss Round 1");
                timelineMetadata.MuteList.Add("VO Isolate Rounds");
                timelineMetadata.MuteList.Add("VO Build Rounds");
            }
            
            // Fills the timeline's "Chick Speaks Words" clip slot with the current word's
            // chickadee recording, so one timeline can speak any word.
            var sequence = new TimelineSettableAudioSourceSequence
            {
                ClipName = "Chick Speaks Words",
                AudioClipSequence = new List<AudioClip>()
            };
            sequence.AudioClipSequence.Add(_audioManager.GetAudioSource(Audio.ChickadeeSoundKeys.Word, word).clip);
            timelineMetadata.SettableAudioSourceSequences = new List<TimelineSettableAudioSourceSequence>();
            timelineMetadata.SettableAudioSourceSequences.Add(sequence);
            
            // Both timelines start immediately. The promises are kept in fields so that ForceEnd
            // can skip any that are unfinished.
            _onCommonRoundIntroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.RoundIntroBase, timelineMetadata, true);
            _onTileEntryRoundIntroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.RoundIntroBossTilesEnter, null, true);
            
            // The sequence waits for the base intro first and then the tile entry. Because both
            // are already playing, the wait lasts as long as the slower one.
            return PromiseUtilities.Sequence(() => _onCommonRoundIntroCompletePromise,
                () => _onTileEntryRoundIntroCompletePromise);
        }

        /// <summary>
        /// Unlocks the tiles, slider and chickadee and starts the idle systems. It then simply
        /// returns the round complete promise, which is resolved elsewhere when the answer flow or
        /// ForceEnd finishes.
        /// </summary>
        protected override IPromise RoundGameplay()
        {
            // When the round was forced to end, interaction is left disabled and the already
            // resolved promise is returned.
            if(_skipBool == null)
            {
                ToggleDraggableTilesInteractivity(true);
            
                _birdHouseController.SetSliderInteractivityState(BirdhouseSliderInteractivityState.DraggableWithoutResponse);
                _chickadeeController.ToggleChickadeeInteractivity(true);

                CheckAndSetInactivityState();
                
                // Enable Tile Idle Break Sequences
                _inactivityService.PauseTimer(false);
                // No null check is needed here because tiles are only replaced with null later, in
                // CafbRoundOutro.
                foreach (var tileController in _draggableTiles)
                {
                    // The Reset trigger returns each tile to its default animation state before
                    // idle breaks are scheduled on it.
                    tileController.View.TileAnimator.SetTrigger(WordBirdAnimationData.WordBirdTileAnimationTriggers.Reset.ToString());
                    
                    SetTileIdleBreakSequencePromise(tileController, true);
                }
                
                _chickadeeController.ToggleChickadeeIdleBreaks(true);
            }
            
            // Let flow continue by waiting for the the results of the CAFB round outro to resolve the round complete promise...
            return _onRoundCompletePromise;
        }

        /// <summary>
        /// Locks all input, then plays a shared celebration of the tray tile. It stops idle breaks
        /// and branches to the CAFB outro when _numAnswerAttempts is exactly 1, or to the WAFB
        /// outro for any other count.
        /// </summary>
        protected override IPromise RoundOutro()
        {
            // A forced end skips the whole outro.
            if (_skipBool != null && _skipBool.IsSkipped)
            {
                return Promise.Resolved();
            }

            //Stop Idle Breaks From Playing
            _inactivityService.PauseTimer(true);
            _helpingHandService.Hide();

            _birdHouseController.ToggleAllInteractivity(false);
            _chickadeeController.ToggleChickadeeInteractivity(false);

            // Tray response is switched off together with the other inputs so that nothing reacts
            // while the outro animates.
            _elkoninBoxController.ToggleSliderTrayResponse(false);

            //Disable tiles
            foreach (var tileController in _draggableTiles)
            {
                if (tileController == null)
                    continue;
                
                tileController.Model.Interactable = false;
            }
            
            // Perform CAFB or WAFB round completion outros correspondingly
            // Depending on the rounds requirement, the input parameters are also configurable
            return PromiseUtilities.Sequence(() =>
                {
                    // This check is repeated inside the first step because ForceEnd can happen
                    // while the outro is already running.
                    if (_skipBool != null && _skipBool.IsSkipped)
                    {
                        return Promise.Resolved();
                    }
                        
                    // Tray slot 0 holds the answer tile. The false flag is passed here, while
                    // CafbRoundOutro passes true for the same slot.
                    _elkoninBoxController.GetTrayTileForCafb(0, false).View.TileAnimator.SetBool(WordBirdAnimationData.WordBirdTileAnimationBools.Celebrate.ToString(), true);

                    // Play sound for the corresponding tile.
                    _audioManager.Play(Audio.SoundEffects.CafbTileDance);

                    // Compose the word and play the corresponding vocals sounds
                    var CAFBRoundWord = _roundManager.GetCurrentRoundData().Word;
                    _audioManager.Play(Audio.WordSoundKeys.Exclamatory, CAFBRoundWord);
                    
                    // The 0.75 second wait gives the dance and word audio a head start before idle
                    // breaks are turned off.
                    return _waitPromiseService.Run(0.75f);
                },
                () =>
                {
                    // Idle breaks are turned off only after the celebration has started. Null
                    // entries are skipped in case a previous outro left gaps.
                    foreach (var tileController in _draggableTiles)
                    {
                        if (tileController == null)
                            continue;
                        
                        SetTileIdleBreakSequencePromise(tileController, false);
                    }
                    
                    _chickadeeController.ToggleChickadeeIdleBreaks(false);

                    return Promise.Resolved();
                },
                () => _numAnswerAttempts == 1
                    ? CafbRoundOutro()
                    : WafbRoundOutro());
        }

        /// <summary>
        /// Takes the answer tile out of the draggable list for the score tree animation and keeps
        /// the list's positions unchanged.
        /// </summary>
        protected override IPromise CafbRoundOutro()
        {
            // Stored in a field so that RoundCleanup can still add the tile to the score tree if
            // the round is forced to end during this outro.
            _tileForScoreTree = _elkoninBoxController.GetTrayTileForCafb(0, true);

            // The tile is swapped for null rather than removed, so that indexes still match
            // _draggableTileParents. For example, [A, B, C] with B scored becomes [A, null, C],
            // and C keeps index 2.
            var tileIndex = _draggableTiles.IndexOf(_tileForScoreTree);
            _draggableTiles.Remove(_tileForScoreTree);
            _draggableTiles.Insert(tileIndex, null);

            return CafbRoundOutro(_tileForScoreTree);
        }

        /// <summary>
        /// Shows the outro for a round that was not solved at once. Tiles left outside the tray hop
        /// away, then the tray is cleared through the hatch, the chickadee encourages the player
        /// and the camera pulls out.
        /// </summary>
        protected override IPromise WafbRoundOutro()
        {
            var tileTray = _elkoninBoxController.GetAllTilesInTray();
            // This is a placeholder only. The real clear promise is assigned in the fourth step,
            // and the fifth step's lambda reads the variable only when it runs, so it waits for
            // the actual clear.
            IPromise tileClearPromise = new Promise();
            
            return PromiseUtilities.Sequence(() => _waitPromiseService.Run(0.5f),
                () =>
                {
                    // Animate tiles in answer tray to hop away
                    for (var i = 0; i < _draggableTiles.Count; i++)
                    {
                        // Tiles that are in the answer tray stay where they are. Only tiles left
                        // outside it hop away.
                        if (tileTray.Contains(_draggableTiles[i]))
                        {
                            continue;
                        }

                        // The animation depends on list position. Indexes 0 and 1 use HopAway1 and
                        // every later index uses HopAway3, so with four tiles, tiles 0 and 1 hop
                        // one way and tiles 2 and 3 the other.
                        var animation = (i < 2)
                            ? WordBirdAnimationData.WordBirdTileAnimationTriggers.HopAway1.ToString()
                            : WordBirdAnimationData.WordBirdTileAnimationTriggers.HopAway3.ToString();

                        _draggableTiles[i].View.TileAnimator.SetTrigger(animation);
                    }

                    // The step ends when this narration finishes, not when the hop animations end.
                    return _audioManager.Play(Audio.NarratorVo.ThatsItAlt);
                },
                () => _waitPromiseService.Run(0.5f),
                () =>
                {
                    // The celebration that RoundOutro started is stopped before the hatch opens
                    // and the tiles fall through.
                    _elkoninBoxController.GetTrayTileForCafb(0, false).View.TileAnimator
                        .SetBool(WordBirdAnimationData.WordBirdTileAnimationBools.Celebrate.ToString(), false);
                    _birdHouseController.View.BirdHouseAnimator.SetBool(WordBirdAnimationData.BirdHouseAnimationBools.Hatch_Open.ToString(), true);

                    // Clearing and the narration both start here. The next step then waits for the
                    // clear, so the slower of the two decides when the hatch closes.
                    tileClearPromise = _elkoninBoxController.ClearTilesOutro();

                    return _audioManager.Play(Audio.NarratorVo.LetsTryThisWordAgainLater);
                },
                () => tileClearPromise,
                () =>
                {
                    _birdHouseController.View.BirdHouseAnimator
                        .SetBool(WordBirdAnimationData.BirdHouseAnimationBools.Hatch_Open.ToString(), false);

                    return _chickadeeController.PlayChickadeeEncouragementAudio();
                },
                () =>
                {
                    // Turning off the camera "In" bool pulls the camera out, and the 2 second wait
                    // gives that move time before the outro resolves.
                    _worldController.View.WorldCameraAnimator.SetBool(
                        WordBirdAnimationData.WorldCameraAnimationBools.In.ToString(), false);

                    return _waitPromiseService.Run(2f);
                }
            );
        }

        /// <summary>
        /// Stops any running hint, blocks a second press and records the attempt before checking
        /// the answer, so the correctness check sees the updated attempt count.
        /// </summary>
        protected override void OnSubmitPressed()
        {
            InterruptInactivity();

            _birdHouseController.ToggleSubmitButtonInteractivity(false);
            AddAttemptedAnswer(); //Record attempted answer
            CheckAnswerCorrectness();
        }
        
        /// <summary>
        /// Plays the wrong answer reaction. The word in the tray is spoken, the chickadee refuses
        /// it, the tiles look disappointed and the tray empties through the hatch. The "that
        /// doesn't sound right" line plays only on the first wrong attempt.
        /// </summary>
        protected override IPromise PlayWafbSequence()
        {
            var tileTray = _elkoninBoxController.GetAllTilesInTray();
            // The first tray tile is taken as the tile holding the attempted word, so the tray
            // must contain at least one tile when this runs.
            var wordTile = tileTray[0];
            var wordValue = wordTile.Model.TileValue;

            return PromiseUtilities.Sequence(() =>
                {
                    // The timer is restarted and then paused, so that no idle hint fires during
                    // the feedback and the wait starts fresh when it is unpaused.
                    _inactivityService.RestartTimer();
                    _inactivityService.PauseTimer(true);

                    _birdHouseController.SetSliderInteractivityState(BirdhouseSliderInteractivityState.NoInteraction);
                    ToggleDraggableTilesInteractivity(false);
                    _elkoninBoxController.ToggleTrayTileInteractivity(false);
                    
                    _chickadeeController.ToggleChickadeeInteractivity(false);

                    wordTile.PlayWordAnimation(wordValue);
                    return _audioManager.Play(Audio.WordSoundKeys.Exclamatory, wordValue);
                },
                () =>
                {
                    _chickadeeController.View.ChickadeeAnimator.SetTrigger(WordBirdAnimationData.ChickadeeAnimationTriggers.NuhUh.ToString());
                    return _audioManager.Play(Audio.ChickadeeSoundKeys.Uhhunh);
                },
                () =>
                {
                    _audioManager.PlayWithDelays(Audio.SoundEffects.WafbWrong, "", 0f,
                        0.25f);

                    // This inner sequence is not returned, so it runs alongside the step. Its 1.2
                    // second wait matches the 1.2 second delay on the group "aww" sound, so the
                    // disappointed faces appear together with that sound.
                    PromiseUtilities.Sequence(
                        () => _waitPromiseService.Run(1.2f),
                        () =>
                        {
                            //Play Cry animation on tiles incorrect tiles on bottom
                            foreach (var t in _draggableTiles)
                                t.View.TileAnimator.SetTrigger(
                                    WordBirdAnimationData.WordBirdTileAnimationTriggers.Disappointed.ToString());

                            foreach (var t in tileTray)
                            {
                                var animator = t.View.TileAnimator;
                                animator.SetTrigger(WordBirdAnimationData.WordBirdTileAnimationTriggers.Disappointed
                                    .ToString());
                            }

                            return Promise.Resolved();
                        });

                    // The step ends when the delayed "aww" sound ends.
                    return _audioManager.PlayWithDelays(Audio.SoundEffects.WafbGroupAww, "", 1.2f, 0.25f);
                },
                () =>
                {
                    _birdHouseController.View.BirdHouseAnimator.SetBool(WordBirdAnimationData.BirdHouseAnimationBools.Hatch_Open.ToString(), true);
                    // The tray is emptied at the same moment the hatch opens, so the tiles appear
                    // to fall through it.
                    _elkoninBoxController.EmptyTray();
                    return _audioManager.Play(Audio.SoundEffects.TileFallHatch);
                },
                () => _waitPromiseService.Run(0.5f),
                () =>
                {
                    _birdHouseController.View.BirdHouseAnimator.SetBool(WordBirdAnimationData.BirdHouseAnimationBools.Hatch_Open.ToString(), false);
                    return _audioManager.Play(Audio.SoundEffects.TileBinLand);
                },
                () =>
                {
                    // On later attempts this line and its analytics event are skipped, and
                    // ResumeGameplayWafb2 speaks instead.
                    if (_numAnswerAttempts == 1)
                    {
                        _learningAnalyticsReporter.Feedback(Audio.NarratorVo.ThatDoesntSoundRight.ToString(), _numAnswerAttempts);

                        return _audioManager.Play(Audio.NarratorVo.ThatDoesntSoundRight);
                    }

                    return Promise.Resolved();
                });
        }

        /// <summary>
        /// Returns the player to dragging after the first wrong attempt. The timer stays paused
        /// while Wafb1Prompt plays, and that prompt's last step or its cancel handler unpauses it.
        /// </summary>
        protected override IPromise ResumeGameplayWafb1()
        {
            _inactivityService.RestartTimer();
            _inactivityService.PauseTimer(true);
            _birdHouseController.SetSliderInteractivityState(BirdhouseSliderInteractivityState.DraggableWithoutResponse);
            ToggleDraggableTilesInteractivity(true);
            _elkoninBoxController.ToggleTrayTileInteractivity(true);
            
            _chickadeeController.ToggleChickadeeInteractivity(true);

            return Wafb1Prompt();
        }

        /// <summary>
        /// Takes over from the second wrong attempt on. It names the word, makes the correct tile
        /// dance, unlocks only that tile and shows the hand moving from the tile to the tray. It
        /// resolves once that prompt ends or is cancelled.
        /// </summary>
        protected override IPromise ResumeGameplayWafb2()
        {
            var roundDataWord = _roundManager.GetCurrentRoundData().Word;
            var correctAnswerTiles = _elkoninBoxController.GetCorrectAnswerTiles();
            // Only the first correct answer tile is used, which suits a tray that holds a single
            // word.
            var correctWordTile = correctAnswerTiles[0];

            _learningAnalyticsReporter.Feedback(Audio.NarratorVo.TheBirdWantsTheWord.ToString(), _numAnswerAttempts);

            return PromiseUtilities.Sequence(() => _audioManager.Play(Audio.NarratorVo.TheBirdWantsTheWord),
                () =>
                {
                    correctWordTile.View.TileAnimator.SetBool(WordBirdAnimationData.WordBirdTileAnimationBools.Celebrate.ToString(), true);
                    _audioManager.PlayWithDelays(Audio.SoundEffects.CafbTileDance, "", 0f, 0.25f);

                    return _audioManager.Play(Audio.WordSoundKeys.Exclamatory, roundDataWord);
                },
                () =>
                {
                    // With two or more attempts this sets Wafb2Sequence, so any later idle hint
                    // repeats the guided prompt.
                    CheckAndSetInactivityState();
                    
                    correctWordTile.View.TileAnimator.SetBool(WordBirdAnimationData.WordBirdTileAnimationBools.Celebrate.ToString(), false);
                    // Only this tile becomes draggable. The other tiles were locked by
                    // PlayWafbSequence, and OnDragEnd in WAFB2 mode accepts only interactable
                    // tiles.
                    correctWordTile.Model.Interactable = true;

                    _wafb2CancelablePromise = new Promise();
                    var voSequence = PromiseUtilities.Sequence(() =>
                        {
                            // The tile's index in _draggableTiles picks its home parent, which is
                            // where the hand tween starts.
                            var correctWordIndex = _draggableTiles.IndexOf(correctWordTile);
                            var correctWordPosition = _draggableTileParents[correctWordIndex].position;
                            _helpingHandService.TweenFromTo(correctWordPosition,
                                _elkoninBoxController.GetTrayPositionForIndex(0), 0.5f, true, true);

                            return _audioManager.Play(Audio.NarratorVo.DragThisWordToTheBox);
                        },
                        () =>
                        {
                            _inactivityService.PauseTimer(false);

                            _wafb2CancelablePromise.Resolve();

                            return Promise.Resolved();
                        });

                    _cancelableVoSequence = voSequence;
                    // Cancelling resolves the same promise that normal completion does. Without
                    // this, an interrupted prompt would leave the round waiting forever.
                    voSequence.CancelRequested += (s, e) =>
                    {
                        _audioManager.Stop(Audio.NarratorVo.DragThisWordToTheBox);
                        _wafb2CancelablePromise.Resolve(); //OnWafb2Allow drag action
                        _inactivityService.PauseTimer(false);
                    };

                    return _wafb2CancelablePromise;
                });
        }

        /// <summary>
        /// After a forced end, this snaps the score tree, camera, cuckoo and birdhouse straight to
        /// their end states with zero-length cross fades. It adds the scored tile to the score tree
        /// if the CAFB outro had picked one, and then runs the base cleanup.
        /// </summary>
        protected override IPromise RoundCleanup()
        {
            if (_skipBool != null && _skipBool.IsSkipped)
            {
                if (_tileForScoreTree != null)
                {
                    _scoreTreeController.AddTileToScoreTree(_tileForScoreTree);
                }
                
                _worldController.ToggleScoreTree(false);
                _worldController.View.WorldCameraAnimator.SetBool(WordBirdAnimationData.WorldCameraAnimationBools.In.ToString(), false);
                _worldController.View.WorldCameraAnimator.CrossFadeInFixedTime(WordBirdAnimationData.WorldCameraAnimationStates.PulledOut.ToString(), 0f);
                
                _cuckooController.View.RootObject.transform.position = _worldController.View.OutOfSightTransform.position;
                _cuckooController.View.CuckooAnimator.CrossFadeInFixedTime(WordBirdAnimationData.CuckooAnimationStates.Idle_In.ToString(), 0);
                _birdHouseController.View.BirdHouseAnimator.CrossFadeInFixedTime(WordBirdAnimationData.BirdHouseAnimationStates.DoorsClosed.ToString(), 0);
            }
                        
            return base.RoundCleanup();
        }

        /// <summary>
        /// From the second attempt on, this replaces the base drop handling. A drop into the tray
        /// works only for the unlocked correct tile and starts the blending sequence. Any other
        /// drop is recorded for analytics, and an unlocked tile jumps back to its home position.
        /// </summary>
        protected override void OnDragEnd(ITileController tileController, DraggableEventArgs args)
        {
            // With fewer than two attempts the base handler deals with the drop.
            if (_numAnswerAttempts >= 2)
            {
                //WAFB2+ Drag Functionality
                if (_elkoninBoxController.TileWithinTrayDropZone(tileController))
                {
                    //Move Tile to 1 a few seconds after, lock tile to that position
                    if (tileController.Model.Interactable)
                    {
                        _helpingHandService.Hide();
                        _elkoninBoxController.PlaceWafbTile(tileController, args);
                        // The placed tile is locked at once so that it cannot be dragged again
                        // while blending runs.
                        tileController.Model.Interactable = false;

                        _inactivityService.RestartTimer();
                        _inactivityService.PauseTimer(true);

                        // The sequence is not awaited. It ends by enabling the submit button, and
                        // submitting moves the round forward.
                        Wafb2BlendingSequence();
                    }
                    else
                    {
                        //Record tile dropped into drop zone but not valid
                        _learningAnalyticsReporter.DragEnd(args.PointerEventData.position, tileController.Model.AnalyticsTag, tileController.Model.TileValue,
                            "answer_box");
                    }

                    // A tray drop returns here, so it never reaches the return-to-home jump below.
                    return;
                }
                else
                {
                    //Record tile dropped onto ground
                    _learningAnalyticsReporter.DragEnd(args.PointerEventData.position, tileController.Model.AnalyticsTag, tileController.Model.TileValue,
                        "ground");
                }

                //Lerp Tile back to drag parent
                if (tileController.Model.Interactable)
                {
                    // The home parent is looked up by the tile's model Index, which depends on
                    // _draggableTiles keeping the same positions.
                    var draggableTileParentPosition =
                        _draggableTileParents[tileController.Model.Index].position;
                    tileController.JumpToPosition(draggableTileParentPosition, WordBirdConstants.TileJumpPower, WordBirdConstants.TileJumpDuration);
                }

                return;
            }

            base.OnDragEnd(tileController, args);
        }

        #region Inactivity State Change

        /// <summary>
        /// Picks the idle state from the round's progress. The checks run in priority order:
        /// pendulum not yet pressed, then two or more attempts, then whether the tray is full.
        /// </summary>
        public override void CheckAndSetInactivityState()
        {
            //Inactive on pendulum, await slider pulled down
            if (_onPendulumPressedPromise.State != PromiseState.Resolved)
            {
                _inactivityState = InactivityState.Pendulum;
                return;
            }

            if (_numAnswerAttempts >= 2)
            {
                _inactivityState = InactivityState.Wafb2Sequence;
                return;
            }

            // When the tray is full but the submit button is inactive, the state is left
            // unchanged.
            if (_elkoninBoxController.IsTrayFull())
            {
                if (_birdHouseController.IsSubmitButtonActive())
                {
                    //CAFB Submit Inactivity
                    _inactivityState = InactivityState.SubmitReady;
                }
            }
            else
            {
                // With a non-full tray, exactly one earlier attempt selects the WAFB1 hint, and
                // zero attempts select the plain drag hint.
                if (_numAnswerAttempts == 1)
                {
                    _inactivityState = InactivityState.DragWordWafb1;
                }
                else
                {
                    _inactivityState = InactivityState.DragWord;
                }
            }
        }

        /// <summary>
        /// Stops the audio of the hints that are not run as cancelable sequences. Pendulum also
        /// hides the hand. The base call then handles the rest.
        /// </summary>
        public override void InterruptInactivity()
        {
            switch (_inactivityState)
            {
                // The line to stop depends on the round, matching what PendulumWait and
                // InactivityCallback play: round 0 uses the longer line.
                case InactivityState.Pendulum:
                    _helpingHandService.Hide();
                    _audioManager.Stop((_roundManager.CurrentRoundIndex == 0)
                        ? Audio.NarratorVo.TapHereToGetStarted
                        : Audio.NarratorVo.TapHere);
                    break;

                case InactivityState.Wafb2TapSubmit:
                    _audioManager.Stop(Audio.NarratorVo.TapTheCheckmark);
                    break;
            }

            base.InterruptInactivity();
        }

        /// <summary>
        /// Runs when the inactivity timer fires and plays the hint that matches _inactivityState.
        /// Pendulum and Wafb2TapSubmit play one line directly, and the other states build
        /// cancelable sequences.
        /// </summary>
        protected override IPromise InactivityCallback()
        {
            switch (_inactivityState)
            {
                // The hand is shown again each time, because InterruptInactivity hides it.
                case InactivityState.Pendulum:
                    _helpingHandService.Show(_birdHouseController.View.PendulumHelpingHandPos.position, true);

                    _learningAnalyticsReporter.InactivityPrompt(_roundManager.CurrentRoundIndex == 0
                        ? Audio.NarratorVo.TapHereToGetStarted.ToString()
                        : Audio.NarratorVo.TapHere.ToString());

                    return _audioManager.Play((_roundManager.CurrentRoundIndex == 0)
                        ? Audio.NarratorVo.TapHereToGetStarted
                        : Audio.NarratorVo.TapHere);

                case InactivityState.SubmitReady:
                    return SubmitReadyPrompt();

                case InactivityState.DragWord:
                    return DragWordTilePrompt();

                case InactivityState.DragWordWafb1:
                    return DragWordTileWafb1Prompt();

                case InactivityState.Wafb2Sequence:
                    return Wafb2InactivityPrompt();

                case InactivityState.Wafb2TapSubmit:
                    _learningAnalyticsReporter.InactivityPrompt(Audio.NarratorVo.TapTheCheckmark.ToString());
                    return _audioManager.Play(Audio.NarratorVo.TapTheCheckmark);
            }

            return base.InactivityCallback();
        }

        /// <summary>
        /// Prompts a player with a full tray to submit. The chickadee says the word while the tiles
        /// look at it, and then the "tap the checkmark" line plays. The timer stays paused until
        /// the sequence completes or is cancelled.
        /// </summary>
        private IPromise SubmitReadyPrompt()
        {
            _learningAnalyticsReporter.InactivityPrompt(Audio.NarratorVo.IfYouThinkThisIsTheWord.ToString());
            string roundDataWord = _roundManager.GetCurrentRoundData().Word;
            // The timer is paused so that this hint cannot start again over itself while it is
            // still speaking.
            _inactivityService.PauseTimer(true);
                    
            var submitSequence = PromiseUtilities.Sequence(() =>
                {
                    return _audioManager.Play(Audio.NarratorVo.IfYouThinkThisIsTheWord);
                },
                () =>
                {
                    SetTilesLookAt(_chickadeeController.View.ChickadeeGameObject.transform);
                    _chickadeeController.View.ChickadeeAnimator.SetTrigger(WordBirdAnimationData.ChickadeeAnimationTriggers.TapClosed.ToString());
                    return _audioManager.Play(Audio.ChickadeeSoundKeys.Word, roundDataWord);
                },
                () =>
                {
                    SetTilesLookAt(null);
                    return _audioManager.Play(Audio.NarratorVo.TapTheCheckmark);
                },
                () =>
                {
                    _inactivityService.PauseTimer(false);
                    return Promise.Resolved();
                });

            // Stored so that ForceEnd can cancel it. The cancel handler undoes every effect of the
            // sequence, including the look-at and the timer pause.
            _cancelableVoSequence = submitSequence;
            submitSequence.CancelRequested += (s, e) =>
            {
                SetTilesLookAt(null);
                _audioManager.Stop(Audio.NarratorVo.IfYouThinkThisIsTheWord);
                _audioManager.Stop(Audio.ChickadeeSoundKeys.Word, roundDataWord);
                _audioManager.Stop(Audio.NarratorVo.TapTheCheckmark);
                _inactivityService.PauseTimer(false);
            };

            return _cancelableVoSequence;
        }

        /// <summary>
        /// Repeats the word for a player who has not yet made an attempt. It follows the same
        /// pause, look-at and speak pattern as SubmitReadyPrompt, without the submit line.
        /// </summary>
        private IPromise DragWordTilePrompt()
        {
            _inactivityService.PauseTimer(true);
            var roundDataWord = _roundManager.GetCurrentRoundData().Word;
            _learningAnalyticsReporter.InactivityPrompt(Audio.NarratorVo.FindTheWord.ToString());
            
            var findTheWordSequence = PromiseUtilities.Sequence(() =>
                {
                    return _audioManager.Play(Audio.NarratorVo.FindTheWord);
                },
                () =>
                {
                    SetTilesLookAt(_chickadeeController.View.ChickadeeGameObject.transform);
                    _chickadeeController.View.ChickadeeAnimator.SetTrigger(WordBirdAnimationData.ChickadeeAnimationTriggers.TapClosed.ToString());
                    return _audioManager.Play(Audio.ChickadeeSoundKeys.Word, roundDataWord);
                },
                () =>
                {
                    SetTilesLookAt(null);
                    _inactivityService.PauseTimer(false);
                    return Promise.Resolved();
                });

            _cancelableVoSequence = findTheWordSequence;
            findTheWordSequence.CancelRequested += (s, e) =>
            {
                SetTilesLookAt(null);
                _audioManager.Stop(Audio.NarratorVo.FindTheWord);
                _audioManager.Stop(Audio.ChickadeeSoundKeys.Word, roundDataWord);
                _inactivityService.PauseTimer(false);
            };

            return _cancelableVoSequence;
        }

        /// <summary>
        /// Adds the hint-specific timer pause and analytics event, then reuses the prompt that
        /// ResumeGameplayWafb1 also plays.
        /// </summary>
        private IPromise DragWordTileWafb1Prompt()
        {
            _inactivityService.PauseTimer(true);
            _learningAnalyticsReporter.InactivityPrompt(Audio.NarratorVo.FindTheWord.ToString());
            return Wafb1Prompt();
        }

        /// <summary>
        /// Plays "find the word", then the chickadee's word, then "drag it to the box", and
        /// unpauses the timer at the end or on cancel. It does not pause the timer itself, so its
        /// two callers pause it first.
        /// </summary>
        private IPromise Wafb1Prompt()
        {
            var roundDataWord = _roundManager.GetCurrentRoundData().Word;
            
            var wafb1Prompt = PromiseUtilities.Sequence(() =>
                {
                    return _audioManager.Play(Audio.NarratorVo.FindTheWord);
                },
                () =>
                {
                    SetTilesLookAt(_chickadeeController.View.ChickadeeGameObject.transform);
                    _chickadeeController.View.ChickadeeAnimator.SetTrigger(WordBirdAnimationData.ChickadeeAnimationTriggers.TapClosed.ToString());
                    return _audioManager.Play(Audio.ChickadeeSoundKeys.Word, roundDataWord);
                },
                () =>
                {
                    SetTilesLookAt(null);
                    return _audioManager.Play(Audio.NarratorVo.DragItToTheBox);
                },
                () =>
                {
                    _inactivityService.PauseTimer(false);
                    return Promise.Resolved();
                });

            _cancelableVoSequence = wafb1Prompt;
            wafb1Prompt.CancelRequested += (s, e) =>
            {
                SetTilesLookAt(null);
                _audioManager.Stop(Audio.NarratorVo.FindTheWord);
                _audioManager.Stop(Audio.ChickadeeSoundKeys.Word, roundDataWord);
                _audioManager.Stop(Audio.NarratorVo.DragItToTheBox);
                _inactivityService.PauseTimer(false);
            };

            return _cancelableVoSequence;
        }

        /// <summary>
        /// Idle hint for WAFB2 mode. It repeats the narrator's bird-wants-the-word line, the
        /// exclamatory word and "drag this word to the box" while the timer is paused.
        /// </summary>
        private IPromise Wafb2InactivityPrompt()
        {
            _inactivityService.PauseTimer(true);
            var word = _roundManager.GetCurrentRoundData().Word;
            
            _learningAnalyticsReporter.InactivityPrompt(Audio.NarratorVo.TheBirdWantsTheWord.ToString());

            var wafb2Prompt = PromiseUtilities.Sequence(() =>
                {
                    return _audioManager.Play(Audio.NarratorVo.TheBirdWantsTheWord);
                },
                () =>
                {
                    SetTilesLookAt(_chickadeeController.View.ChickadeeGameObject.transform);
                    _chickadeeController.View.ChickadeeAnimator.SetTrigger(WordBirdAnimationData.ChickadeeAnimationTriggers.TapClosed.ToString());
                    return _audioManager.Play(Audio.WordSoundKeys.Exclamatory, word);
                },
                () =>
                {
                    SetTilesLookAt(null);
                    return _audioManager.Play(Audio.NarratorVo.DragThisWordToTheBox);
                },
                () =>
                {
                    _inactivityService.PauseTimer(false);
                    return Promise.Resolved();
                });
            
            _cancelableVoSequence = wafb2Prompt;
            // On cancel the handler stops all three clips and unpauses the timer.
            wafb2Prompt.CancelRequested += ((s, e) =>
            {
                _audioManager.Stop(Audio.NarratorVo.TheBirdWantsTheWord);
                _audioManager.Stop(Audio.WordSoundKeys.Exclamatory, word);
                _audioManager.Stop(Audio.NarratorVo.DragThisWordToTheBox);
                _inactivityService.PauseTimer(false);
            });

            return _cancelableVoSequence;
        }

        /// <summary>
        /// Teaches the word after the correct tile is dropped in WAFB2 mode. The tile is split,
        /// sounded out and merged again, and the chickadee says the word slowly and then normally.
        /// Finally the state switches to Wafb2TapSubmit, the hand moves to the submit button and
        /// the button is enabled.
        /// </summary>
        private IPromise Wafb2BlendingSequence()
        {
            var currently = _roundManager.GetCurrentRoundData();
            var roundDataWord = currently.Word;
            // The narration starts after a 1 second delay, which gives the tile time to settle in
            // the tray first.
            return PromiseUtilities.Sequence(() => _audioManager.PlayWithDelays(Audio.NarratorVo.LetsSoundItOut, "", 1f, 0.25f),
                () =>
                {
                    //Blend sound here after letting players naturally drag the word to the dropzone
                    return _elkoninBoxController.SplitWordTile();
                },
                SoundBlendingSequence,
                () =>
                {
                    return _elkoninBoxController.CreateMergedTile();
                },
                () =>
                {
                    _chickadeeController.View.ChickadeeAnimator.SetBool(WordBirdAnimationData.ChickadeeAnimationBools.Open.ToString(), true);
                    return _waitPromiseService.Run(1.0f);
                },
                () =>
                {
                    _birdHouseController.ResetSliderPosition();
                    SetTilesLookAt(_chickadeeController.View.ChickadeeGameObject.transform);
                    _chickadeeController.View.ChickadeeAnimator.SetBool(WordBirdAnimationData.ChickadeeAnimationBools.Speaking.ToString(), true);
                    return _audioManager.Play(Audio.ChickadeeSoundKeys.ElongatedWord, roundDataWord);
                },
                () =>
                {
                    _chickadeeController.View.ChickadeeAnimator.SetBool(WordBirdAnimationData.ChickadeeAnimationBools.Speaking.ToString(), false);
                    _chickadeeController.View.ChickadeeAnimator.SetTrigger(WordBirdAnimationData.ChickadeeAnimationTriggers.TapLarge.ToString());
                    return _audioManager.Play(Audio.ChickadeeSoundKeys.Word, roundDataWord);
                },
                () =>
                {
                    SetTilesLookAt(null);
                    _chickadeeController.View.ChickadeeAnimator.SetBool(WordBirdAnimationData.ChickadeeAnimationBools.Open.ToString(), false);
                    
                    // The state is changed here rather than in CheckAndSetInactivityState, because
                    // that method would keep returning Wafb2Sequence while attempts are two or
                    // more.
                    _inactivityState = InactivityState.Wafb2TapSubmit;
                    _helpingHandService.Show(_birdHouseController.View.SubmitButtonHelpingHandPos.position, true);
                    _birdHouseController.ToggleSubmitButtonInteractivity(true);

                    // The timer, paused in OnDragEnd, is unpaused only when this line ends or is
                    // cancelled. Idle hints then repeat the checkmark prompt.
                    var submitSequence = PromiseUtilities.Sequence(() =>
                        {
                            return _audioManager.Play(Audio.NarratorVo.TapTheCheckmark);
                        },
                        () =>
                        {
                            _inactivityService.PauseTimer(false);

                            return Promise.Resolved();
                        });

                    _cancelableVoSequence = submitSequence;
                    submitSequence.CancelRequested += ((s, e) =>
                    {
                        _audioManager.Stop(Audio.NarratorVo.TapTheCheckmark);
                        _inactivityService.PauseTimer(false);
                    });

                    return _cancelableVoSequence;
                }
            );
        }
        #endregion
    }
}
