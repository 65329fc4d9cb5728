/*
 * Runs a build-a-word round as a series of carousel rotations, one target word per rotation and
 * six rotations per round. For each rotation it builds the large finished-word tile, one draggable
 * tile and one ghost tile per phoneme, and two distractor tiles, then shuffles the draggable
 * tiles. The mascots are set up and the rotation starts, which walks the tiles in and plays either
 * guided or normal narration. Wrong answers run escalating feedback, and a correct answer leads
 * through PlayContinueVO to EndCurrentRotation or EndCurrentRound. The rotation counter, the word
 * index, the distractor indices and the running score carry over between rotations and tie these
 * steps together.
 */
using UnityEngine;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using System.Linq;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using System;
using Tile = CYDAVIK.Mastery.Reading.Shared.V1.Tiles.Tile;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    internal class TwirlyWordsBuildAWordRound : TwirlyWordsBaseRound
    {
        /// <summary>
        /// Count of rotations finished in the current round; PlayContinueVO raises it and sets it
        /// back to 0 when it reaches 6. It also drives guided mode, the distractor step and the
        /// score reset.
        /// </summary>
        private int _numOfTotalRotations;
        /// <summary>
        /// Index into RoundDataPayload.Words. It is raised before use, so the first word taken is
        /// the one at index 1, and it wraps to 0 when it reaches the word count. It is never reset
        /// between rounds, so a new round carries on through the word list.
        /// </summary>
        private int _rotationIndex;
        /// <summary>
        /// Positions in the current word's distractor list of the two distractors shown. They move
        /// forward by two on every even rotation after the first.
        /// </summary>
        private int[] _currentDistractors = new int[] { 0, 1 };

        private string _tileColor;

        /// <summary>
        /// Sum of the base round score over every rotation of the round; GetScore reports this
        /// value.
        /// </summary>
        private int _roundScore;

        /// <summary>
        /// Does nothing if there is no factory or no setup info, and resolves at once in every
        /// case. The stored colour is reused for every later rotation's tiles.
        /// </summary>
        protected override IPromise CreateTiles(TileSetupInfo tileSetupInfo, string tileColor)
        {
            if (TileFactory != null && tileSetupInfo != null)
            {
                TileFactory.Setup(tileSetupInfo);
                _tileColor = tileColor;

                GenerateRotationTiles();
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// The lists are cleared and then replaced, so anything still holding the old list sees it
        /// emptied. Each rotation's tiles are built from the dictionaries in RoundDataPayload, all
        /// keyed by CurrentWord.
        /// </summary>
        private IPromise GenerateRotationTiles()
        {
            Tiles.Clear();
            Tiles = new List<ITwirlyWordsTile>();

            GhostTiles.Clear();
            GhostTiles = new List<ITwirlyWordsTile>();

            // Example: with 3 words and the index at 2, it rises to 3, equals the count and wraps
            // to 0.
            if(++_rotationIndex == RoundDataPayload.Words.Count)
            {
                _rotationIndex = 0;
            }

            CurrentWord = RoundDataPayload.Words.ElementAt(_rotationIndex).Key;

            RoundDataPayload.Words.TryGetValue(CurrentWord, out LetterData currentWord);
            // The finished word is shown as a large, non-draggable tile, and it is passed to the
            // mascots as their only final-word tile.
            FinalWordTile = TileFactory.Create<TwirlyWordsTile>(Vector3.zero, Tile.Size.Large, null, _tileColor);
            FinalWordTile.Setup(currentWord.Word, currentWord.Text, Camera, true);
            FinalWordTile.IsDraggableEnabled = false;

            RoundDataPayload.Phonemes.TryGetValue(CurrentWord, out LetterData[] phonemes);

            // Each phoneme gets a draggable tile in the tile colour and a matching ghost tile.
            // Only the draggable tile reports taps.
            for (int i = 0; i < phonemes.Length; i++)
            {
                var tile = SetupTileUsingLetterData(phonemes[i], _tileColor);
                tile.SetRidingState(false);
                Tiles.Add(tile);
                tile.TileTapEvent += LogTileTap;

                var ghostTile = SetupTileUsingLetterData(phonemes[i], "ghost");
                GhostTiles.Add(ghostTile);
            }

            RoundDataPayload.Distractors.TryGetValue(CurrentWord, out LetterData[] distractors);

            var distractorsList = distractors.ToList();

            // The indices are 0 and 1 for rotations 0 and 1, 2 and 3 for rotations 2 and 3, and 4
            // and 5 for rotations 4 and 5. The distractor list therefore needs at least six
            // entries for a full round.
            if (_numOfTotalRotations > 0)
            {
                if (_numOfTotalRotations % 2 == 0)
                {
                    _currentDistractors[0] += 2;
                    _currentDistractors[1] += 2;
                }
            }

            for (int i = 0; i < 2; i++)
            {
                var distractor = distractorsList[_currentDistractors[i]];
                var tile = SetupTileUsingLetterData(distractor, _tileColor);
                tile.SetRidingState(false);
                Tiles.Add(tile);
            }

            // Reshuffles when the tile sounding the second phoneme lies directly before the tile
            // sounding the first. Example: for phonemes c, a, t, any order with "a" just before
            // "c" is rejected. After ten tries the last shuffle is kept as it is.
            bool hasShuffled = false;
            int shuffleLoop = 0;
            while (!hasShuffled && shuffleLoop < 10)
            {
                hasShuffled = true;
                shuffleLoop++;
                CollectionUtilities.Shuffle(Tiles);

                // Single-phoneme words skip the check, so a single shuffle is accepted.
                if (phonemes.Length > 1)
                {
                    for (int i = 1; i < Tiles.Count; i++)
                    {
                        if (Tiles[i - 1].SoundId == phonemes[1].Phoneme && Tiles[i].SoundId == phonemes[0].Phoneme)
                        {
                            hasShuffled = false;
                            break;
                        }
                    }
                }
            }

            return Promise.Resolved();
        }

        protected override IPromise SetupMascots()
        {
            IsGuidedGameplay = false;

            // Guidance applies only to the first two rotations of round 1.
            if (RoundNumber == 1 && _numOfTotalRotations < 2)
            {
                IsGuidedGameplay = true;
            }

            List<ITwirlyWordsTile> finalWordTile = new List<ITwirlyWordsTile>()
            {
                FinalWordTile
            };

            return Carousel.SetupMascots(RoundDataPayload, Tiles, finalWordTile, GhostTiles);
        }

        /// <summary>
        /// Fires its sequence without returning it, so the caller continues before the tiles have
        /// arrived.
        /// </summary>
        protected override void StartRound()
        {
            LogBuildSubmit = true;

            // The score resets only on a round's first rotation, so it builds up across the six
            // rotations.
            if (_numOfTotalRotations == 0)
            {
                _roundScore = 0;
            }

            string[] tileLabels = new string[Tiles.Count];

            for (int i = 0; i < Tiles.Count; i++)
            {
                tileLabels[i] = Tiles[i].Text;
            }

            string currentWord = CurrentWord;

            // "i" is reported in upper case only in the analytics event; CurrentWord itself is
            // left in lower case.
            if (currentWord == "i")
            {
                currentWord = currentWord.ToUpper();
            }

            GameAnalyticsReporter.LogStartRoundEvent_Build(RoundNumber - 1, currentWord, tileLabels);

            Carousel.EnableRotateButton(false);
            Carousel.EnableSubmitButton(false);

            // The tiles walk on first, and the start narration plays only after all of them reach
            // home.
            List<Func<IPromise>> listOfPromises = new List<Func<IPromise>>()
            {
                WalkTilesOnScreen,
                PlayRoundStartVO
            };

            listOfPromises.Sequence();
        }

        private IPromise WalkTilesOnScreen()
        {
            // Without a coroutine service the tiles are not walked at all and the step resolves at
            // once.
            if (GameCoroutineService == null)
            {
                return Promise.Resolved();
            }

            GameCoroutineService.Run(StartOnPattern());

            List<IPromise> promises = new List<IPromise>();

            for (int i = 0; i < Tiles.Count; i++)
            {
                var currentTile = Tiles[i];
                currentTile.IsDraggableEnabled = false;
                // Dragging stays disabled during the walk. Drop targets are assigned only after
                // each tile arrives, using whichever mascot is current at that moment.
                promises.Add(currentTile.WalkHome()
                    .Then(() => {

                        currentTile.SetTargets(Carousel.GetCurrentMascotCollider(),
                            Carousel.GetCurrentMascotTargets());
                        }
                        ));
            }

            return promises.All();
        }

        private IPromise PlayRoundStartVO()
        {
            if (IsGuidedGameplay)
            {
                return PlayGuidedRoundStartVO();
            }
            else
            {
                return PlayNormalRoundStartVO();
            }
        }

        /// <summary>
        /// Shows every ghost tile and plays a word-specific prompt. It then forces the next tile to
        /// be dragged and logs the question against that tile.
        /// </summary>
        private IPromise PlayGuidedRoundStartVO()
        {
            // With no carousel or no targets, the guided prompt is skipped entirely.
            if (Carousel == null || Carousel.GetCurrentMascotTargets() == null || Carousel.GetCurrentMascotTargets().Length < 1)
            {
                return Promise.Resolved();
            }

            for (int i = 0; i < Carousel.GetCurrentMascotTargets().Length; i++)
            {
                Carousel.GetCurrentMascotTargets()[i].ShowGhostTile(true);
            }

            string voKey = "";
            switch (CurrentWord)
            {
                case "are":
                    voKey = GameAudioData.NarratorVOBAWKeys.NarrBawPracticePromptAre;
                    break;
                case "a":
                    voKey = string.Format(GameAudioData.NarratorVOBAWKeys.NarrBawLookAtSaysItsNameFormat, CurrentWord);
                    break;
                case "i":
                    voKey = string.Format(GameAudioData.NarratorVOBAWKeys.NarrBawLookAtSaysItsNameFormat, CurrentWord);
                    break;
                default:
                    // Other words choose the plural or singular drag prompt by phoneme count.
                    // Example: a word with phonemes c, a, t has 3, so it gets the plural prompt.
                    bool isMultiTile = RoundDataPayload.Phonemes[CurrentWord].Length > 1;

                    if (isMultiTile)
                    {
                        voKey = string.Format(GameAudioData.NarratorVOBAWKeys.NarrBawDragTheTilesToMakeTheWordFormat, CurrentWord);
                    }
                    else
                    {
                        voKey = string.Format(GameAudioData.NarratorVOBAWKeys.NarrBawDragTheTileToMakeTheWordFormat, CurrentWord);
                    }

                    break;
            }

            // The returned promise settles when this callback ends, which happens before any "drag
            // here" line below has finished.
            return AudioManager.Play(voKey).Then(() => {

                ForceDragNextTile();
                GameAnalyticsReporter.LogStartQuestionEvent_Build("place_tile", RoundNumber - 1, Tiles[ForcedTileIndex].Text);

                // For "are", "a" and "i", the forced tile stays locked until the extra "drag here"
                // line finishes. Only then are the inactivity state set and the tile unlocked.
                switch (CurrentWord)
                {
                    case "are":
                        Tiles[ForcedTileIndex].IsDraggableEnabled = false;
                        AudioManager.Play(string.Format(GameAudioData.NarratorVOBAWKeys.NarrBawDragHereFormat, CurrentWord)).Then(() => {
                            InactivityService.SetState(InactivityState.NarrBawDragHereFormat, CurrentWord);
                            Tiles[ForcedTileIndex].IsDraggableEnabled = true;
                        });
                        break;
                    case "a":
                    case "i":
                        Tiles[ForcedTileIndex].IsDraggableEnabled = false;
                        AudioManager.Play(string.Format(GameAudioData.NarratorVOBAWKeys.NarrBawDragHereFormat, CurrentWord)).Then(()=> {
                            InactivityService.SetState(InactivityState.NarrBawDragHereFormat, CurrentWord);
                            Tiles[ForcedTileIndex].IsDraggableEnabled = true;
                        });
                        break;
                }
            });
        }

        /// <summary>
        /// Same prompt choice as guided mode, except that "a", "i" and "are" get the carousel
        /// prompt. Each prompt also has a matching inactivity state.
        /// </summary>
        private IPromise PlayNormalRoundStartVO()
        {
            string currentSceneKey = "";
            InactivityState inactivityState = InactivityState.None;
            switch (CurrentWord)
            {
                case "a":
                case "i":
                case "are":
                    currentSceneKey = string.Format(GameAudioData.NarratorVOWAFBKeys.NarrBawWafbDragToTheCarouselFormat1, CurrentWord);
                    inactivityState = InactivityState.NarrBawWafbDragToTheCarouselFormat1;
                    break;
                default:
                    bool isMultitile = RoundDataPayload.Phonemes[CurrentWord].Length > 1;

                    if (isMultitile)
                    {
                        currentSceneKey = string.Format(GameAudioData.NarratorVOBAWKeys.NarrBawDragTheTilesToMakeTheWordFormat, CurrentWord);
                        inactivityState = InactivityState.NarrBawDragTheTilesToMakeTheWordFormat;
                    }
                    else
                    {
                        currentSceneKey = string.Format(GameAudioData.NarratorVOBAWKeys.NarrBawDragTheTileToMakeTheWordFormat, CurrentWord);
                        inactivityState = InactivityState.NarrBawDragTheTileToMakeTheWordFormat;
                    }

                    break;
            }

            return AudioManager.Play(currentSceneKey).Then(() => {

                // The question is logged with the text of the drop target at ForcedDropzoneIndex.
                // Dragging is allowed only after the prompt finishes.
                GameAnalyticsReporter.LogStartQuestionEvent_Build("place_tile", RoundNumber - 1, Carousel.GetCurrentMascotTargets()[ForcedDropzoneIndex].Text);
                InactivityService.SetState(inactivityState, CurrentWord);
                AllowDragTiles();
            });
        }

        /// <summary>
        /// Records a slip and freezes input. It then plays feedback chosen by how many wrong
        /// answers this rotation has seen.
        /// </summary>
        protected override void OnWrongAnswer()
        {
            AddSlip(CurrentWord);

            InactivityService.PauseTimer();
            EnableAllTiles(false);

            // Removes the all-tiles-dropped check from every tile while the feedback runs.
            for (int i = 0; i < Tiles.Count; i++)
            {
                Tiles[i].TileDroppedEvent -= CheckIfAllTilesDragged;
            }

            // The label is built before the counter rises. Example: with NumOfWAs at 0 this logs
            // "WAF_1" with value 1, and the switch then sees 1.
            LearningAnalyticsService.LogFeedback($"WAF_{NumOfWAs + 1}", NumOfWAs + 1);

            // A count above two matches no case, so in that case nothing here re-enables tiles or
            // resumes the timer.
            switch (++NumOfWAs)
            {
                case 1:
                    WA1().Then(() => {
                        InactivityService.ResumeTimer();
                        AllowDragTiles();
                    });
                    break;
                // The second wrong answer adds a carousel prompt after WA1, then forces the drag.
                // For multi-phoneme words the prompt names the phoneme at ForcedDropzoneIndex
                // instead of the whole word.
                case 2:
                    WA1().Then(() => {
                        var promptText = CurrentWord;
                        var voKey = string.Format(GameAudioData.NarratorVOWAFBKeys.NarrBawWafbDragToTheCarouselFormat1, CurrentWord);

                        if (RoundDataPayload.Phonemes[CurrentWord].Length > 1)
                        {
                            var phoneme = RoundDataPayload.Phonemes[CurrentWord];
                            voKey = string.Format(GameAudioData.NarratorVOWAFBKeys.NarrBawWafbDragToTheCarouselFormat1, phoneme[ForcedDropzoneIndex].Text);
                            promptText = phoneme[ForcedDropzoneIndex].Text;
                        }

                        AudioManager.Play(voKey)
                        .Then(() => {
                            InactivityService.SetState(InactivityState.NarrBawWafbDragToTheCarouselFormat1, promptText);
                            ForceDragNextTile();
                        });
                    });
                    break;
            }
        }

        /// <summary>
        /// Plays the shared first-level feedback as one strict sequence, each step starting only
        /// after the previous one resolves.
        /// </summary>
        private IPromise WA1()
        {
            return new List<Func<IPromise>>
            {
                ()=> {
                    return AudioManager.Play(GameAudioData.NarratorVOWAFBKeys.NarrItwWafbUhOh);
                },
                ()=>
                {
                    // Only the tile at ForcedDropzoneIndex is removed, and only if that target
                    // holds one.
                    if (Carousel.GetCurrentMascotTargets()[ForcedDropzoneIndex].HasTile)
                    {
                        return Carousel.GetCurrentMascotTargets()[ForcedDropzoneIndex].RemoveTile(true);
                    }
                    return Promise.Resolved();
                },
                ()=>
                {
                    for (int j = 0; j < Carousel.GetCurrentMascotTargets().Length; j++)
                    {
                        Carousel.GetCurrentMascotTargets()[j].ShowGhostTile(true);
                    }
                    return AudioManager.Play(GameAudioData.NarratorVOWAFBKeys.NarrBawWafbListen);
                },
                ()=> {
                    return WaitPromiseService.Run(1f);
                },
                ()=>
                {
                    // Each ghost tile is focused in turn, with 0.25 s between them. This sequence
                    // is started but not awaited, so it runs alongside the spoken word.
                    List<Func<IPromise>> demoPromises = new List<Func<IPromise>>();

                    for (int j = 0; j < Carousel.GetCurrentMascotTargets().Length; j++)
                    {
                        var currentMascot = Carousel.GetCurrentMascotTargets()[j];
                        demoPromises.Add(currentMascot.FocusGhostTile);
                        demoPromises.Add(() => { return WaitPromiseService.Run(0.25f); } );
                    }

                    demoPromises.Sequence();

                    // "a" and "i" are spoken elongated; every other word is spoken elongated and
                    // segmented.
                    switch (CurrentWord)
                    {
                        case "a":
                        case "i":
                            return AudioManager.Play(string.Format(GameAudioData.NarratorVOSharedKeys.NarrElongatedFormat, CurrentWord));
                    }

                    return AudioManager.Play(string.Format(GameAudioData.NarratorVOSharedKeys.NarrElongatedSegmentedFormat, CurrentWord));
                }
            }.Sequence();
        }

        protected override void OnCorrectAnswer()
        {
            GameAnalyticsReporter.LogEndQuestionEvent();
            InactivityService.CancelTimer();
            Carousel.FlashGuidePosts();
            PlayMascotTapSequence();
        }

        /// <summary>
        /// Clears the tiles, celebrates and rotates the carousel. When the rotation resolves, it
        /// moves on to the next rotation or ends the round.
        /// </summary>
        protected override IPromise PlayContinueVO()
        {
            DiscoService.IsActive = true;

            var promises = new List<Func<IPromise>>
            {
                ()=> {
                    List<IPromise> walkPromises = new List<IPromise>();
                    // The exit sound, the walk-offs and the delayed "great" line all start without
                    // being awaited. The step itself waits only for the carousel rotation.
                    AudioManager.Play(GameAudioData.SFXKeys.SfxTilesExit);

                    for (int i = 0; i < Tiles.Count; i++)
                    {
                        ITwirlyWordsTile currentTile = Tiles[i];

                        currentTile.IsDraggableEnabled = false;

                        // Each tile is destroyed only after its own walk off screen finishes.
                        walkPromises.Add(currentTile.WalkOffScreen().Then(currentTile.Destroy));
                    }

                    walkPromises.All();
                    Carousel.CleanupUnusedTiles();

                    WaitPromiseService.Run(0.35f).Then(() =>
                    {
                        AudioManager.Play(GameAudioData.NarratorVOBAWKeys.NarrBawGreat);
                    });

                    PlayCelebrationAnimation();

                    return Carousel.RotateCarousel(true);
                }
            };

            return promises.Sequence().Then(() => {
                // The sixth completed rotation ends the round and sets the counter back to 0;
                // otherwise the next word's rotation begins.
                if (++_numOfTotalRotations == 6)
                {
                    _numOfTotalRotations = 0;
                    EndCurrentRound();
                }
                else
                {
                    EndCurrentRotation();
                }
            });
        }

        /// <summary>
        /// Reports the score summed over rotations instead of the base round's score.
        /// </summary>
        public override int GetScore()
        {
            return _roundScore;
        }

        /// <summary>
        /// Logs the rotation as correct when the base score equals 1, and adds that score to the
        /// round total. It then resets the wrong-answer state and builds the next word's rotation.
        /// </summary>
        private void EndCurrentRotation()
        {
            GameAnalyticsReporter.LogEndRoundEvent(base.GetScore() == 1, IsGuidedGameplay, NumOfSlips);

            _roundScore += base.GetScore();

            ResetAllWAFValues();
            InactivityService.CancelTimer();

            CurrentWord = "";

            // Unsubscribes this handler from OnCarouselRotated.
            Carousel.OnCarouselRotated -= EndCurrentRotation;

            // Builds the tiles first so that SetupMascots and StartRound work with the new word
            // and tiles.
            GenerateRotationTiles()
            .Then(SetupMascots)
            .Then(StartRound);
        }

        /// <summary>
        /// Closes the round in the same way as a rotation, then plays the round-end celebration
        /// before handing over to EndRound.
        /// </summary>
        private void EndCurrentRound()
        {
            GameAnalyticsReporter.LogEndRoundEvent(base.GetScore() == 1, IsGuidedGameplay, NumOfSlips);

            _roundScore += base.GetScore();

            ResetAllWAFValues();
            InactivityService.CancelTimer();

            CurrentWord = "";

            // The distractor indices return to the start for the next round; the word index does
            // not.
            _currentDistractors = new int[] { 0, 1 };

            Carousel.OnCarouselRotated -= EndCurrentRound;

            AudioManager.Play(GameAudioData.NarratorVOBAWKeys.NarrBawYouDidIt);

            Carousel.TriggerCelebrationParticle();
            // EndRound runs only after one more carousel turn and a one-second pause.
            Carousel.RotateOnce()
            .Chain(() => {
                return WaitPromiseService.Run(1f);
            })
            .Then(EndRound);
        }
    }
}
