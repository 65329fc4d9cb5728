/*
 * Runs one isolate round on the letter tray. One tray slot is left empty (the first null entry
 * returned by GetAllTilesInTray), and the child drags the matching tile into it, then submits. The
 * intro, gameplay, outro and cleanup overrides each check _skipBool, which only ForceEnd assigns,
 * so a forced end skips the remaining animations and snaps the scene into its end state. Every
 * narrated prompt is built as a sequence of promise factories and stored in the shared
 * _cancelableVoSequence, so ForceEnd can cancel whichever one is running. The CancelRequested
 * handler of each prompt stops its clips, visual effects and tile look-at, because a cancel can
 * land on any step. _inactivityState is recomputed by CheckAndSetInactivityState at each phase
 * change and selects both the prompt InactivityCallback plays and the clip InterruptInactivity
 * stops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Audio;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Chickadee;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Mastery.Timeline;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Cuckoo;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld;
using static CYDAVIK.Mastery.Reading.WordBirdTwo.GameData.WordBirdAnimationData;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay
{
    /// <summary>
    ///     This class represents the isolated phoneme gameplay for Word Bird 2.
    /// </summary>
    internal class WordBirdRoundIsolate : WordBirdRoundBase
    {
        /// <summary>
        /// Each value names what the child is expected to do next. InactivityCallback has a case
        /// for all six values and picks the matching prompt; InterruptInactivity has cases for
        /// three of them. Wafb2TapSubmit is only set by OnDragEnd, while CheckAndSetInactivityState
        /// chooses among the other five.
        /// </summary>
        private enum InactivityState
        {
            Pendulum,
            DragLetter,
            PullSlider,
            SubmitReady,
            Wafb2Sequence,
            Wafb2TapSubmit
        };

        /// <summary>
        /// Current inactivity context. Read by InactivityCallback and InterruptInactivity, and
        /// written by CheckAndSetInactivityState and OnDragEnd.
        /// </summary>
        private InactivityState _inactivityState;
        /// <summary>
        /// Gate the outer ResumeGameplayWafb2 sequence waits on. It is resolved either by the last
        /// step of the inner narration or by that narration's cancel handler, so the outer sequence
        /// continues in both cases.
        /// </summary>
        private IPromise _wafb2CancelablePromise;
        /// <summary>
        /// Promise of the isolation-tray timeline started in RoundIntro. ForceEnd reads it to
        /// decide whether that timeline still needs skipping.
        /// </summary>
        private IPromise _onIsolateRoundIntroCompletePromise;
        /// <summary>
        /// Null until ForceEnd runs, and ForceEnd always creates it with IsSkipped set to true.
        /// Later phases therefore treat any non-null value as a forced end.
        /// </summary>
        private SkipBool _skipBool;

        /// <summary>
        ///     Ends the round immediately regardless of progress
        /// </summary>
        public override void ForceEnd()
        {
            // Set before anything else so that any phase override entered after this call
            // short-circuits instead of starting new timelines or narration.
            _skipBool = new SkipBool
            {
                IsSkipped = true
            };
            // The tray tiles are collected up front so they can be disabled alongside the
            // draggable tiles further down.
            var emptyTiles = _elkoninBoxController.GetAllTilesInTray();
            // Each intro timeline is skipped only while its promise exists and is unresolved; a
            // timeline that never started or already finished is left alone.
            if (_onCommonRoundIntroCompletePromise != null && _onCommonRoundIntroCompletePromise.State != PromiseState.Resolved)
            {
                _timelineManager.SkipTimelineToEnd(WordBirdConstants.TimelineKeys.RoundIntroBase);
            }
            if (_onTileEntryRoundIntroCompletePromise != null && _onTileEntryRoundIntroCompletePromise.State != PromiseState.Resolved)
            {
                _timelineManager.SkipTimelineToEnd(WordBirdConstants.TimelineKeys.RoundIntroFrontTilesEnter);
            }
            if (_onIsolateRoundIntroCompletePromise != null && _onIsolateRoundIntroCompletePromise.State != PromiseState.Resolved)
            {
                _timelineManager.SkipTimelineToEnd(WordBirdConstants.TimelineKeys.RoundIntroIsolationTilesEnter);
            }
            // Only a pending narration is cancelled. Its CancelRequested handler stops the audio
            // and turns off the tray light and helping cues it had started.
            if (_cancelableVoSequence !=null && _cancelableVoSequence.State == PromiseState.Pending)
            {
                _cancelableVoSequence.RequestCancel();
            }
            // Null entries are skipped in both loops, because the tray list marks the empty slot
            // with null.
            foreach (var tile in _draggableTiles)
            {
                if (tile == null)
                    continue;
                tile.Model.Interactable = false;
                // Passing false switches off the tile's idle-break animations, matching the true
                // passed in RoundGameplay.
                SetTileIdleBreakSequencePromise(tile, false);
            }
            foreach (var tile in emptyTiles)
            {
                if (tile == null)
                    continue;
                tile.Model.Interactable = false;
                SetTileIdleBreakSequencePromise(tile, false);
            }
            _chickadeeController.ToggleChickadeeIdleBreaks(false);
            // Resolving these promises releases whatever is waiting on the pendulum press or on
            // round completion, so the round flow can move on. The State check avoids resolving
            // either promise a second time.
            if (_onPendulumPressedPromise != null && _onPendulumPressedPromise.State != PromiseState.Resolved)
            {
                _onPendulumPressedPromise.Resolve();
            }
            if (_onRoundCompletePromise != null && _onRoundCompletePromise.State != PromiseState.Resolved)
            {
                _onRoundCompletePromise.Resolve();
            }
        }

        /// <summary>
        ///     Overriden from base, set initial inactivity state and setup inactivity feedback callback.
        /// </summary>
        /// <returns></returns>
        protected override IPromise PendulumWait()
        {
            // The state is set before the callback is registered, so the first inactivity prompt
            // sees Pendulum while the pendulum is still unpressed.
            CheckAndSetInactivityState();
            _inactivityService.SetupFeedbackCallback(InactivityCallback);
            return base.PendulumWait();
        }

        /// <summary>
        ///     Overriden from base.  Sets up the tiles and plays the intro timelines for the common round,
        ///     the front tile entry and the isolation tray tiles.
        /// </summary>
        /// <returns></returns>
        protected override IPromise RoundIntro()
        {
            // On a forced end no tiles are set up and no timelines play; the round moves straight
            // on.
            if (_skipBool != null && _skipBool.IsSkipped)
            {
                return Promise.Resolved();
            }
            // The promise from the base intro is not kept; only the three timelines started below
            // are awaited.
            base.RoundIntro();
            // The tiles must exist before the tray is read, since the empty slot index drives
            // which timeline tracks are muted.
            SetupTiles(ElkoninBoxTrayMode.Locked);
            var emptyTiles = _elkoninBoxController.GetAllTilesInTray();
            // The index of the first null tile is the empty slot. It is -1 when there is none,
            // which falls to the default case and mutes nothing extra.
            var emptyIndex = emptyTiles.IndexOf(null);
            var tileEntryMetadata = new TimelineMetadata
            {
                MuteList = new List<string>()
            };
            var letterMetadata = new TimelineMetadata
            {
                MuteList = new List<string>()
            };
            // With four or fewer draggable tiles, the outer right entry track is muted so no
            // animation plays for a tile that is not there.
            if (_draggableTiles.Count <= 4)
            {
                tileEntryMetadata.MuteList.Add("Tile Right Outer Transform");
                tileEntryMetadata.MuteList.Add("Tile Right Outer Animator");
            }
            // A tray with fewer than four slots has no fourth tile, so its track is muted.
            if (emptyTiles.Count < 4)
            {
                letterMetadata.MuteList.Add("Tile 4 Transform");
                letterMetadata.MuteList.Add("Tile 4 Animator");
            }
            // The track for the empty slot is muted so no tile flies into it. Example: a tray of
            // [a, null, c] has Count 3 and emptyIndex 1, so Tile 4 and Tile Mid are muted and only
            // the left and right tiles enter.
            switch (emptyIndex)
            {
                case 0:
                    {
                        letterMetadata.MuteList.Add("Tile Left Transform");
                        letterMetadata.MuteList.Add("Tile Left Animator");
                        break;
                    }
                case 1:
                    {
                        letterMetadata.MuteList.Add("Tile Mid Transform");
                        letterMetadata.MuteList.Add("Tile Mid Animator");
                        break;
                    }
                case 2:
                    {
                        letterMetadata.MuteList.Add("Tile Right Transform");
                        letterMetadata.MuteList.Add("Tile Right Animator");
                        break;
                    }
                case 3:
                    {
                        letterMetadata.MuteList.Add("Tile 4 Transform");
                        letterMetadata.MuteList.Add("Tile 4 Animator");
                        break;
                    }
                default: break;
            }
            // Entry positions are set before the isolation timeline starts, so the tiles animate
            // from those positions.
            _birdHouseController.SetupIsolationTrayTileEntryPositions();
            // All three timelines start here and run at the same time; the sequence below only
            // waits for each promise in turn.
            _onIsolateRoundIntroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.RoundIntroIsolationTilesEnter, letterMetadata, true);
            var wordLetter = _roundManager.GetCurrentRoundData().Word;
            // Three boss and build VO tracks are muted. The chickadee's clip for the current word
            // is fed into the "Chick Speaks Words" track, so the timeline speaks this round's
            // word.
            var commonRoundMetadata = new TimelineMetadata
            {
                MuteList = new List<string>
                {
                    "VO Boss Round 1",
                    "VO Boss Other Rounds",
                    "VO Build Rounds"
                },
                SettableAudioSourceSequences = new List<TimelineSettableAudioSourceSequence>
                {
                    new TimelineSettableAudioSourceSequence
                    {
                        ClipName = "Chick Speaks Words",
                        AudioClipSequence = new List<AudioClip>
                        {
                            _audioManager.GetAudioSource(ChickadeeSoundKeys.Word, wordLetter).clip
                        }
                    }
                }
            };
            _onCommonRoundIntroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.RoundIntroBase, commonRoundMetadata, true);
            _onTileEntryRoundIntroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.RoundIntroFrontTilesEnter, tileEntryMetadata, true);
         
            // The lambdas hand back promises that are already running, so the sequence finishes
            // only once all three timelines have completed.
            var resolvables = new List<Func<IPromise>>
            {
                () => _onCommonRoundIntroCompletePromise,
                () => _onTileEntryRoundIntroCompletePromise,
                () => _onIsolateRoundIntroCompletePromise
            };
            return PromiseUtilities.Sequence(resolvables);
        }

        /// <summary>
        /// Gameplay enables every interactive piece of the round and then waits for
        /// _onRoundCompletePromise. ForceEnd or the answer flow resolves that promise.
        /// </summary>
        protected override IPromise RoundGameplay()
        {
            // _skipBool is only ever assigned with IsSkipped true, so a non-null value already
            // means the round was force-ended.
            if (_skipBool != null)
            {
                return _onRoundCompletePromise;
            }
            ToggleDraggableTilesInteractivity(true);
            _birdHouseController.SetSliderInteractivityState(BirdhouseSliderInteractivityState.DraggableWithoutResponse);
            // Tiles tween to their tray positions over WordBirdConstants.TileRepositionDuration,
            // with 0 passed as the second argument.
            _elkoninBoxController.TweenTilesToTrayPositions(WordBirdConstants.TileRepositionDuration, 0);
            _elkoninBoxController.ToggleSliderTrayResponse(true);
            _elkoninBoxController.ToggleTrayTileInteractivity(true);
            _chickadeeController.ToggleChickadeeInteractivity(true);
            // The state is recomputed after the interactive pieces are switched on, since the tray
            // and submit button state feed the decision.
            CheckAndSetInactivityState();
            _inactivityService.PauseTimer(true);
            foreach (var tile in _draggableTiles)
            {
                // Each tile's animator is reset before idle breaks are switched on, so the breaks
                // start from a neutral pose.
                tile.View.TileAnimator.SetTrigger(WordBirdTileAnimationTriggers.Reset.ToString());
                SetTileIdleBreakSequencePromise(tile, true);
            }
            var tiles = _elkoninBoxController.GetAllTilesInTray();
            foreach (var tile in tiles)
            {
                // The null entry is the empty slot, so it has no tile to animate.
                if (tile == null)
                    continue;
                tile.View.TileAnimator.SetTrigger(WordBirdTileAnimationTriggers.Reset.ToString());
                SetTileIdleBreakSequencePromise(tile, true);
            }
            _chickadeeController.ToggleChickadeeIdleBreaks(true);
            return _onRoundCompletePromise;
        }

        /// <summary>
        ///     Handles clicked submit button.
        /// </summary>
        protected override void OnSubmitPressed()
        {
            // Any running inactivity prompt is stopped first. The button is then disabled so a
            // second press cannot add another attempt while this one is checked.
            InterruptInactivity();
            _birdHouseController.ToggleSubmitButtonInteractivity(false);
            AddAttemptedAnswer();
            CheckAnswerCorrectness();
        }

        /// <summary>
        ///     Overriden from base.  Re-enables interaction, has the chickadee say the word and
        ///     tells the kid to drag the letter for the empty slot to the box.
        /// </summary>
        /// <returns>An IPromise for blocking the next round or sequence</returns>
        protected override IPromise ResumeGameplayWafb1()
        {
            // The word, the empty slot and the drag narration key are read once. Both the steps
            // and the cancel handler then use the same values.
            var roundDataWord = _roundManager.GetCurrentRoundData().Word;
            var emptyTiles = _elkoninBoxController.GetAllTilesInTray();
            var emptyIndex = emptyTiles.IndexOf(null);
            // The slot index selects the "drag the X letter" clip. The third argument passes the
            // inverse of _hasMediumTiles.
            var dragVoKey = GetNarratorVoKeyForSlot(emptyIndex, NarratorLetterSlotVoType.DragTheXLetter, !_hasMediumTiles);
            CheckAndSetInactivityState();
            _elkoninBoxController.ToggleSliderTrayResponse(true);
            // The steps play one after another: the listen prompt, the chickadee saying the
            // elongated word, the drag instruction with the empty slot lit, the chickadee saying
            // the word normally, then "to the box". Each clip starts when the previous one
            // resolves.
            var resolvables = new List<Func<IPromise>>
            {
                () =>
                {
                    // Interaction is switched back on inside the first step, so the tiles become
                    // usable when the narration actually begins.
                    _birdHouseController.SetSliderInteractivityState(BirdhouseSliderInteractivityState.DraggableWithoutResponse);
                    ToggleDraggableTilesInteractivity(true);
                    _elkoninBoxController.ToggleTrayTileInteractivity(true);
                    _chickadeeController.ToggleChickadeeInteractivity(true);
                    _chickadeeController.View.ChickadeeAnimator.SetBool(ChickadeeAnimationBools.Open.ToString(), true);
                    return _audioManager.Play(NarratorVo.ListenToTheSoundsInThisWord);
                },
                () => 
                {
                    // Tiles turn to face the chickadee while it speaks and are released with null
                    // when the narrator takes over.
                    SetTilesLookAt(_chickadeeController.View.ChickadeeGameObject.transform);
                    _chickadeeController.View.ChickadeeAnimator.SetBool(ChickadeeAnimationBools.Speaking.ToString(), true);
                    return _audioManager.Play(ChickadeeSoundKeys.ElongatedWord, roundDataWord);
                },
                () =>
                {
                    _elkoninBoxController.ToggleTrayLightVfx(emptyIndex, true);
                    SetTilesLookAt(null);
                    _chickadeeController.View.ChickadeeAnimator.SetBool(ChickadeeAnimationBools.Open.ToString(), false);
                    _chickadeeController.View.ChickadeeAnimator.SetBool(ChickadeeAnimationBools.Speaking.ToString(), false);
                    return _audioManager.Play(dragVoKey);
                },
                () => 
                {
                    SetTilesLookAt(_chickadeeController.View.ChickadeeGameObject.transform);
                    _chickadeeController.View.ChickadeeAnimator.SetTrigger(ChickadeeAnimationTriggers.TapClosed.ToString());
                    return _audioManager.Play(ChickadeeSoundKeys.Word, roundDataWord);
                },
                () => 
                {
                    SetTilesLookAt(null);
                    return _audioManager.Play(NarratorVo.ToTheBox);
                },
                () => 
                {
                    // The tray light switched on before the drag instruction is turned off once
                    // the narration ends.
                    _elkoninBoxController.ToggleTrayLightVfx(emptyIndex, false);
                    _inactivityService.PauseTimer(true);
                    return Promise.Resolved();
                }
            };
            _cancelableVoSequence = PromiseUtilities.Sequence(resolvables);
            // A cancel can arrive at any step, so the handler stops all four clips and clears the
            // chickadee flags, the tray light and the tile look-at, whichever step was playing.
            _cancelableVoSequence.CancelRequested += (s, t) =>
            {
                _chickadeeController.View.ChickadeeAnimator.SetBool(ChickadeeAnimationBools.Open.ToString(), false);
                _chickadeeController.View.ChickadeeAnimator.SetBool(ChickadeeAnimationBools.Speaking.ToString(), false);
                _audioManager.Stop(NarratorVo.ListenToTheSoundsInThisWord);
                _audioManager.Stop(ChickadeeSoundKeys.ElongatedWord, roundDataWord);
                _audioManager.Stop(dragVoKey);
                _audioManager.Stop(NarratorVo.ToTheBox);
                _elkoninBoxController.ToggleTrayLightVfx(emptyIndex, false);
                SetTilesLookAt(null);
                _inactivityService.PauseTimer(true);
            };
            return _cancelableVoSequence;
        }

        /// <summary>
        /// After the answer-attempt threshold is reached, this narration models the whole word and
        /// then the missing letter, and waits until the child has been told where to drag it.
        /// </summary>
        protected override IPromise ResumeGameplayWafb2()
        {
            // Feedback is reported to analytics with the current attempt count before any audio
            // plays.
            _learningAnalyticsReporter.Feedback(NarratorVo.Listen.ToString(), _numAnswerAttempts);
            var resolvables = new List<Func<IPromise>>
            {
                () => _audioManager.Play(NarratorVo.Listen) 
            };
            //Play individual letter sounds
            var answerTiles = _elkoninBoxController.GetCorrectAnswerTiles();
            // One step per correct answer tile plays its phoneme in order. Each iteration copies
            // the tile, sound id and elongation flag into locals inside the loop, so every lambda
            // plays its own tile rather than the last one.
            for (int i = 0; i < answerTiles.Count; i++)
            {
                var tc = answerTiles[i];
                var wordBirdModel = (IWordBirdTileModel)tc.Model;
                var soundId = wordBirdModel.SoundId;
                var hasElongatedPhoneme = wordBirdModel.HasElongatedPhoneme;
                resolvables.Add(() => 
                {
                    var phonemeSoundKey = hasElongatedPhoneme ? PhonemeSoundKeys.Elongated : PhonemeSoundKeys.Normal;
                    // The animation trigger is the sound id with every slash removed. Example:
                    // "/a/" becomes "a".
                    var soundAnimationTrigger = soundId.Replace("/", "");
                    tc.PlayPhonemeAnimation(soundAnimationTrigger);
                    return _audioManager.Play(phonemeSoundKey, soundId);
                });
            }
            // The empty slot index picks the answer tile the child still has to place.
            var emptyTiles = _elkoninBoxController.GetAllTilesInTray();
            var emptyIndex = emptyTiles.IndexOf(null);
            var answerTile = answerTiles[emptyIndex];
            // A tile size of 1 or more counts as medium. This switches the narration to the
            // "normal letters" wording and changes the slot clip through the third argument.
            var isMedium = answerTile.Model.TileSize >= 1;
            var letter = answerTile.Model.TileValue;
            var animalLetters = new List<string>();
            // If an animal letter asset exists for the whole tile value, one animal letter is
            // made. Otherwise one is made per character. Example: a value "sh" without its own
            // asset gives "s" and "h".
            if (_tileAssetManager.AnimalLetterExists(letter))
            {
                animalLetters.Add(letter);
            }
            else
            {
                foreach (var wordLetter in letter)
                {
                    animalLetters.Add(wordLetter.ToString());
                }
            }
            // The animal letters are built on the tile's back side, which the Flip trigger in a
            // later step reveals.
            CreateAnimalLetters(answerTile.View.BackSideParent, animalLetters, 1f);
            //"The x letter is"
            var theXSlotVoKey = GetNarratorVoKeyForSlot(emptyIndex, NarratorLetterSlotVoType.TheXLetterIs, !isMedium);
            resolvables.Add(() => _audioManager.Play(theXSlotVoKey));
            // "Normal Letters" / "Letters" VO
            resolvables.Add(() =>
            {
                var letters = isMedium ? NarratorVo.NormalLettersFormat : NarratorVo.LettersFormat;
                return _audioManager.Play(letters, letter);
            });
            resolvables.Add(() => 
            {
                var phoneme = (IWordBirdTileModel)answerTile.Model;
                var phonemeSoundKey = phoneme.HasElongatedPhoneme ? PhonemeSoundKeys.Elongated : PhonemeSoundKeys.Normal;
                var soundId = phoneme.SoundId;
                var soundAnimationTrigger = soundId.Replace("/", "");
                answerTile.PlayPhonemeAnimation(soundAnimationTrigger);
                return _audioManager.Play(phonemeSoundKey, soundId);
            });
            resolvables.Add(() => 
            {
                // The tile flips to show the animal letters while the animal chant for this letter
                // plays, then flips back in the next step.
                answerTile.View.TileAnimator.SetTrigger(WordBirdTileAnimationTriggers.Flip.ToString());
                var wordLetter = NarratorVo.AnimalChantFormat;
                return _audioManager.Play(wordLetter, letter);
            });
            resolvables.Add(() => 
            {
                answerTile.View.TileAnimator.SetTrigger(WordBirdTileAnimationTriggers.FlipReturn.ToString());
                return Promise.Resolved();
            });
            // The last step makes only the answer tile interactable. It starts the inner drag
            // narration and returns the gate promise, so the outer sequence stays open until that
            // narration ends or is cancelled.
            resolvables.Add(() =>
            {
                CheckAndSetInactivityState();
                answerTile.Model.Interactable = true;
                var wafb = new List<Func<IPromise>>();
                var dragVoKey = isMedium ? NarratorVo.IsolateMediumNew : NarratorVo.IsolateNew;
                // The helping hand tweens from the answer tile's draggable slot to the empty tray
                // position over 0.5 seconds, while the empty slot is lit.
                wafb.Add(() => 
                {
                    var draggableIndex = _draggableTiles.IndexOf(answerTile);
                    _helpingHandService.TweenFromTo(_draggableTileParents[draggableIndex].position, _elkoninBoxController.GetTrayPositionForIndex(emptyIndex), 0.5f, true, true);
                    _elkoninBoxController.ToggleTrayLightVfx(emptyIndex, true);
                    return Promise.Resolved();
                });
                // Medium tiles hear the drag clip and then the letters as a separate clip; other
                // tiles hear one drag clip that takes the letter as its argument.
                if (isMedium)
                {
                    wafb.Add(() => _audioManager.Play(dragVoKey));
                    //Letters
                    wafb.Add(() => _audioManager.Play(NarratorVo.NormalLettersFormat, letter));
                }
                else
                {
                    wafb.Add(() => _audioManager.Play(dragVoKey, letter));
                }
                wafb.Add(() => _audioManager.Play(NarratorVo.Here));
                wafb.Add(() => 
                {
                    _inactivityService.PauseTimer(true);
                    _wafb2CancelablePromise.Resolve();
                    return Promise.Resolved();
                });
                // The gate is created before the inner sequence is built, because both its last
                // step and its cancel handler resolve it.
                _wafb2CancelablePromise = new Promise();
                // The inner narration replaces _cancelableVoSequence, so a later cancel or
                // ForceEnd stops this narration rather than the outer one.
                _cancelableVoSequence = PromiseUtilities.Sequence(wafb);
                // Cancelling stops the clips that match the branch taken above and still resolves
                // the gate, so the outer sequence completes rather than hanging.
                _cancelableVoSequence.CancelRequested += (s, t) =>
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
                    _wafb2CancelablePromise.Resolve();
                    _inactivityService.PauseTimer(true);
                };
                return _wafb2CancelablePromise;
            });
            return PromiseUtilities.Sequence(resolvables);
        }

        /// <summary>
        /// On a forced end the outro animation is skipped entirely.
        /// </summary>
        protected override IPromise RoundOutro()
        {
            if (_skipBool != null && _skipBool.IsSkipped == true)
            {
                return Promise.Resolved();
            }
            return base.RoundOutro();
        }

        /// <summary>
        /// On a forced end, cleanup places the scene directly in its end state.
        /// </summary>
        protected override IPromise RoundCleanup()
        {
            if (_skipBool != null && _skipBool.IsSkipped == true)
            {
                // A tile still waiting to be added to the score tree is added now, because the
                // outro that would normally do it was skipped.
                if (_tileForScoreTree != null)
                {
                    _scoreTreeController.AddTileToScoreTree(_tileForScoreTree);
                }
                _worldController.ToggleScoreTree(false);
                _worldController.View.WorldCameraAnimator.SetBool(WorldCameraAnimationBools.In.ToString(), false);
                // A crossfade time of 0 jumps the camera, cuckoo and birdhouse animators straight
                // to their end states instead of blending into them.
                _worldController.View.WorldCameraAnimator.CrossFadeInFixedTime(WorldCameraAnimationStates.PulledOut.ToString(), 0f);
                // The cuckoo is moved to the world's out-of-sight position.
                _cuckooController.View.RootObject.transform.position = _worldController.View.OutOfSightTransform.position;
                _cuckooController.View.CuckooAnimator.CrossFadeInFixedTime(CuckooAnimationStates.Idle_In.ToString(), 0f);
                _birdHouseController.View.BirdHouseAnimator.CrossFadeInFixedTime(BirdHouseAnimationStates.DoorsClosed.ToString(), 0f);
            }
            return base.RoundCleanup();
        }

        /// <summary>
        /// Overriden from base.  Used for wafb2 round tile drops.
        /// </summary>
        /// <param name="tileController">The tile being dropped</param>
        /// <param name="args">Draggable event args</param>
        protected override void OnDragEnd(ITileController tileController, DraggableEventArgs args)
        {

            // Once two or more attempts have been made, drops are handled here in the single-tile
            // placement mode. Below that, the base class handles every drop.
            if (_numAnswerAttempts >= 2)
            {
                SetTilesLookAt(null);
                // Only a drop inside the tray drop zone counts as an answer. Any other drop is
                // logged as landing on the ground.
                if (_elkoninBoxController.TileWithinTrayDropZone(tileController))
                {
                    // A tile that is not interactable is logged as a drop on the answer box and
                    // nothing else happens.
                    if (tileController.Model.Interactable == false)
                    {
                        _learningAnalyticsReporter.DragEnd(args.PointerEventData.position, tileController.Model.AnalyticsTag, tileController.Model.TileValue, "answer_box");
                        return;
                    }
                    // The empty slot is read before the tile is placed, so its tray light can be
                    // turned off at the right index.
                    var emptyTiles = _elkoninBoxController.GetAllTilesInTray();
                    var emptyIndex = emptyTiles.IndexOf(null);
                    _elkoninBoxController.ToggleTrayLightVfx(emptyIndex, false);
                    _elkoninBoxController.PlaceWafbTile(tileController, args);
                    // The tile is locked once placed, so dragging it again has no effect.
                    tileController.Model.Interactable = false;
                    // The state is switched to Wafb2TapSubmit so the next inactivity prompt asks
                    // for the checkmark.
                    _inactivityState = InactivityState.Wafb2TapSubmit;
                    _inactivityService.RestartTimer();
                    _inactivityService.PauseTimer(true);
                    _helpingHandService.Hide();
                    // After a 0.5 second wait, the submit button is enabled, the helping hand
                    // points at it and the checkmark narration plays.
                    var resolvables = new List<Func<IPromise>>
                    {
                        () => _waitPromiseService.Run(0.5f),
                        () =>
                        {
                            _birdHouseController.ToggleSubmitButtonInteractivity(true);
                            _helpingHandService.Show(_birdHouseController.View.SubmitButtonHelpingHandPos.position, true);
                            return _audioManager.Play(NarratorVo.TapTheCheckmark);
                        },
                        () =>
                        {
                            _inactivityService.PauseTimer(true);
                            return Promise.Resolved();
                        }
                    };
                    _cancelableVoSequence = PromiseUtilities.Sequence(resolvables);
                    // Cancelling stops the checkmark clip and hides the helping hand that the
                    // second step showed.
                    _cancelableVoSequence.CancelRequested += (s, t) =>
                    {
                        _audioManager.Stop(NarratorVo.TapTheCheckmark);
                        _inactivityService.PauseTimer(true);
                        _helpingHandService.Hide();
                    };
                }
                else
                {
                    _learningAnalyticsReporter.DragEnd(args.PointerEventData.position, tileController.Model.AnalyticsTag, tileController.Model.TileValue, "ground");
                    // Only a tile that is still interactable jumps back to its draggable slot,
                    // chosen by the tile's Model.Index.
                    if (tileController.Model.Interactable == true)
                    {
                        //Animate tile back
                        tileController.JumpToPosition(_draggableTileParents[tileController.Model.Index].position, WordBirdConstants.TileJumpPower, WordBirdConstants.TileJumpDuration);
                    }
                }
            }
            else
            {
                base.OnDragEnd(tileController, args);
            }
        }

        /// <summary>
        ///     Override from base to get accurate inactivity state specific to the WordBird Isolate round type.
        /// </summary>
        public override void CheckAndSetInactivityState()
        {
            // The checks run in priority order: an unpressed pendulum wins over everything, then
            // two or more attempts, then a full tray. This method reads the State of
            // _onPendulumPressedPromise, so that promise must exist before it is called.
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
            // A full tray with an active submit button means submitting is next; a full tray
            // without it means the slider is next. A tray with an empty slot leads to DragLetter.
            if (_elkoninBoxController.IsTrayFull())
            {
                if (_birdHouseController.IsSubmitButtonActive())
                {
                    _inactivityState = InactivityState.SubmitReady;
                    return;
                }
                _inactivityState = InactivityState.PullSlider;
                return;
            }
            _inactivityState = InactivityState.DragLetter;
        }

        /// <summary>
        ///     Override from base for more types of inactivity specific to the isolation gameplay.
        /// </summary>
        public override void InterruptInactivity()
        {            
            // Only the states whose prompt is a single clip stop that clip here. The remaining
            // states fall through to the base implementation, which runs in every case.
            switch (_inactivityState)
            {
                case InactivityState.Pendulum:
                    {
                        _helpingHandService.Hide();
                        _audioManager.Stop(NarratorVo.TapHere);
                        break;
                    }
                case InactivityState.PullSlider:
                    {
                        _audioManager.Stop(NarratorVo.DragSliderAndBlendOutLoudToCheckAnswer);
                        break;
                    }
                case InactivityState.Wafb2TapSubmit:
                    {
                        _audioManager.Stop(NarratorVo.TapTheCheckmark);
                        break;
                    }
                default: break;
            }
            base.InterruptInactivity();
        }

        /// <summary>
        ///     Overriden from base for more types of inactivity specific to the isolation gameplay.
        /// </summary>
        /// <returns></returns>
        protected override IPromise InactivityCallback()
        {
            // Every defined state has its own case, so the base callback is reached only if
            // _inactivityState holds a value outside the enum.
            switch (_inactivityState)
            {
                case InactivityState.Pendulum:
                    {
                        // The helping hand is shown at the pendulum before the tap prompt plays.
                        _helpingHandService.Show(_birdHouseController.View.PendulumHelpingHandPos.position, true);
                        _learningAnalyticsReporter.InactivityPrompt(NarratorVo.TapHere.ToString());
                        return _audioManager.Play(NarratorVo.TapHere);
                    }
                case InactivityState.PullSlider:
                    {
                        _learningAnalyticsReporter.InactivityPrompt(NarratorVo.DragSliderAndBlendOutLoudToCheckAnswer.ToString());
                        return _audioManager.Play(NarratorVo.DragSliderAndBlendOutLoudToCheckAnswer);
                    }
                case InactivityState.SubmitReady:
                    {
                        return SubmitReadyPrompt();
                    }
                case InactivityState.DragLetter:
                    {
                        return DragLetterTilePrompt();
                    }
                case InactivityState.Wafb2Sequence:
                    {
                        return Wafb2InactivityPrompt();
                    }
                case InactivityState.Wafb2TapSubmit:
                    {
                        _learningAnalyticsReporter.InactivityPrompt(NarratorVo.TapTheCheckmark.ToString());
                        return _audioManager.Play(NarratorVo.TapTheCheckmark);
                    }
                default: break;
            }
            return base.InactivityCallback();
        }

        /// <summary>
        ///     A prompt that plays if submit is ready to be pressed.  Has the chickadee say the word
        ///     and tells the kid to tap the checkmark.
        /// </summary>
        /// <returns></returns>
        private IPromise SubmitReadyPrompt()
        {
            _learningAnalyticsReporter.InactivityPrompt(NarratorVo.IfYouThinkTheseLettersMakeTheWord.ToString());
            var roundDataWord = _roundManager.GetCurrentRoundData().Word;
            // The timer is paused before the prompt plays and again when the prompt ends or is
            // cancelled.
            _inactivityService.PauseTimer(true);
            var resolvables = new List<Func<IPromise>>
            {
                () => _audioManager.Play(NarratorVo.IfYouThinkTheseLettersMakeTheWord),
                () => 
                {
                    SetTilesLookAt(_chickadeeController.View.ChickadeeGameObject.transform);
                    _chickadeeController.View.ChickadeeAnimator.SetTrigger(ChickadeeAnimationTriggers.TapClosed.ToString());
                    return _audioManager.Play(ChickadeeSoundKeys.Word, roundDataWord);
                },
                () => 
                {
                    SetTilesLookAt(null);
                    return _audioManager.Play(NarratorVo.TapTheCheckmark);
                },
                () => 
                {
                    _inactivityService.PauseTimer(true);
                    return Promise.Resolved();
                }
            };
            // The prompt is stored in _cancelableVoSequence so that ForceEnd can cancel it while
            // it is pending.
            _cancelableVoSequence = PromiseUtilities.Sequence(resolvables);
            // The handler stops all three clips and releases the tile look-at, whichever step was
            // playing.
            _cancelableVoSequence.CancelRequested += (s, t) => 
            {
                SetTilesLookAt(null);
                _audioManager.Stop(NarratorVo.IfYouThinkTheseLettersMakeTheWord);
                _audioManager.Stop(ChickadeeSoundKeys.Word, roundDataWord);
                _audioManager.Stop(NarratorVo.TapTheCheckmark);
                _inactivityService.PauseTimer(true);
            };
            return _cancelableVoSequence;
        }

        /// <summary>
        ///     A prompt that plays if the tray has an empty slot.  Tells the kid to drag the letter
        ///     for that slot to the box.
        /// </summary>
        /// <returns></returns>
        private IPromise DragLetterTilePrompt()
        {
            _inactivityService.PauseTimer(true);
            // The empty tray slot selects which slot clip is used. The same inverse of
            // _hasMediumTiles is passed as in ResumeGameplayWafb1.
            var emptyTiles = _elkoninBoxController.GetAllTilesInTray();
            var emptyIndex = emptyTiles.IndexOf(null);
            var dragVoKey = GetNarratorVoKeyForSlot(emptyIndex, NarratorLetterSlotVoType.DragTheXLetter, !_hasMediumTiles);
            // The chosen drag clip's name is reported as the prompt shown.
            _learningAnalyticsReporter.InactivityPrompt(dragVoKey.ToString());
            var roundDataWord = _roundManager.GetCurrentRoundData().Word;
            var resolvables = new List<Func<IPromise>>
            {
                () => _audioManager.Play(dragVoKey),
                () => 
                {
                    SetTilesLookAt(_chickadeeController.View.ChickadeeGameObject.transform);
                    _chickadeeController.View.ChickadeeAnimator.SetTrigger(ChickadeeAnimationTriggers.TapClosed.ToString());
                    return _audioManager.Play(ChickadeeSoundKeys.Word, roundDataWord);
                },
                () => 
                {
                    SetTilesLookAt(null);
                    return _audioManager.Play(NarratorVo.ToTheBox);
                },
                () => 
                {
                    _inactivityService.PauseTimer(true);
                    return Promise.Resolved();
                }
            };
            // The prompt is stored in _cancelableVoSequence, replacing any earlier narration
            // there.
            _cancelableVoSequence = PromiseUtilities.Sequence(resolvables);
            // The handler stops all three clips and releases the tile look-at.
            _cancelableVoSequence.CancelRequested += (s, t) =>
            {
                SetTilesLookAt(null);
                _audioManager.Stop(dragVoKey);
                _audioManager.Stop(ChickadeeSoundKeys.Word, roundDataWord);
                _audioManager.Stop(NarratorVo.ToTheBox);
                _inactivityService.PauseTimer(true);
            };
            return _cancelableVoSequence;
        }

        /// <summary>
        ///     A prompt that plays if the wafb2 had been activated.  Tells the kid to drag the letter
        ///     of the correct answer tile here, naming the normal letters if the tile has a medium size.
        /// </summary>
        /// <returns></returns>
        private IPromise Wafb2InactivityPrompt()
        {
            // This prompt repeats the drag instruction from the inner narration in
            // ResumeGameplayWafb2, but without the helping hand or tray light, and it does not
            // resolve _wafb2CancelablePromise.
            _inactivityService.PauseTimer(true);
            var emptyTiles = _elkoninBoxController.GetAllTilesInTray();
            var emptyIndex = emptyTiles.IndexOf(null);
            // The correct answer tile at the empty slot's index supplies the letter and size used
            // in the narration.
            var answerTile = _elkoninBoxController.GetCorrectAnswerTiles()[emptyIndex];
            var isMedium = answerTile.Model.TileSize >= 1;
            var letter = answerTile.Model.TileValue;
            var resolvables = new List<Func<IPromise>>();
            // As in ResumeGameplayWafb2, medium tiles use the medium drag clip followed by the
            // letters clip, while other tiles use one clip that takes the letter.
            var dragVoKey = isMedium ? NarratorVo.IsolateMediumNew : NarratorVo.IsolateNew;
            _learningAnalyticsReporter.InactivityPrompt(dragVoKey.ToString());
            if (isMedium)
            {
                resolvables.Add(() => _audioManager.Play(dragVoKey));
                //Letters
                resolvables.Add(() => _audioManager.Play(NarratorVo.NormalLettersFormat, letter));
            }
            else
            {
                resolvables.Add(() => _audioManager.Play(dragVoKey, letter));
            }
            resolvables.Add(() => _audioManager.Play(NarratorVo.Here));
            resolvables.Add(() =>
            {
                _inactivityService.PauseTimer(true);
                return Promise.Resolved();
            });
            _cancelableVoSequence = PromiseUtilities.Sequence(resolvables);
            // The handler stops the clips that match the branch chosen above, plus "here", and
            // then calls PauseTimer(true).
            _cancelableVoSequence.CancelRequested += (s, t) => 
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
                _inactivityService.PauseTimer(true);
            };
            return _cancelableVoSequence;
        }
    }
}
