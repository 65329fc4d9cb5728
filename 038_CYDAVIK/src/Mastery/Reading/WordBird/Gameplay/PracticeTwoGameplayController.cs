/*
 * Runs one practice round of building a whole word: letter tiles slide in, and the child drags
 * them into the birdhouse drop targets in order while narrator and chickadee audio guide each
 * step. Intro coroutines play the instructions and then branch into the tutorial, the bonus
 * sequence or the plain round intro. Wrong answers escalate from a spoken hint (WA1) to a guided
 * walk that moves each correct letter into its slot (WA2). Inactivity hints are promise chains
 * that read which drop target is still empty, and each sequence ends by setting
 * GameInactivityService.State to choose the next idle prompt. Coroutines run on
 * GameCoroutineService under Settings.CoreGameCoroutineTag and are awaited with WaitUntilDone.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBird.WordTile;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.Gameplay
{
    /// <summary>
    /// Overrides the base controller's round, wrong-answer, inactivity and submit hooks for the
    /// whole-word practice variant.
    /// </summary>
    internal class PracticeTwoGameplayController : WordBirdGameplayControllerBase
    {
        // Letter Used On The Inactivity Phase
        private string _inactivityLetter;

        /***********************************************
         *                Round Intro
         ***********************************************/

        protected override IEnumerator<float> StartRoundIntro()
        {
            // The base intro is started but not awaited, so the idle state below is set at once
            // while the base intro keeps running.
            GameCoroutineService.Run(base.StartRoundIntro(), Settings.CoreGameCoroutineTag);

            // WA0Idle starts the first level of idle prompting for the round.
            GameInactivityService.State = Inactivity.InactivityState.WA0Idle;

            yield return 0f;
        }

        /***********************************************
         *                Word Intro
         ***********************************************/

        protected override IEnumerator<float> CommonIntro()
        {
            // Narration waits until the tiles have finished sliding in, so the child never hears
            // instructions before the tiles are on screen.
            yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(TilesSlideIn(), Settings.CoreGameCoroutineTag));

            // Only round index 0 outside the tutorial gets the long explanation. A tutorial round
            // at index 0 plays no narration here because StartTutorial has its own. Later rounds
            // get the short BuildTheWord prompt.
            if (PlayerDataService.CurrentRoundIndex == 0)
            {
                // First Word, Not Tutorial
                if (!PlayerDataService.IsTutorialRound)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.TimeToBuildTheWholeWord);

                    WorldController.BirdHouse.EnableAllBoxLights();

                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.DragTheLettersInOrderToBuildTheWord);

                    WorldController.Chickadee.SetTrigger(Chickadee.ChickadeeAnimationNames.TapClosedTrigger);

                    MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);

                    // WordFormat is filled with the current word to build the audio key for the
                    // chickadee saying that word.
                    yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));
                }
            } else
            {
                WorldController.BirdHouse.EnableAllBoxLights();

                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.BuildTheWord);

                WorldController.Chickadee.SetTrigger(Chickadee.ChickadeeAnimationNames.TapClosedTrigger);

                MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);

                yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));
            }

            // Tutorial or Word Intro
            if (PlayerDataService.IsTutorialRound)
            {
                // Exactly one follow-up runs: tutorial, then bonus, else this class's
                // StartRoundIntro, which also sets the WA0Idle state.
                yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(StartTutorial(), Settings.CoreGameCoroutineTag));
            } else if (PlayerDataService.IsBonusRound)
            {
                // Reach out and Catch a Word
                yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(StartBonusSequence(), Settings.CoreGameCoroutineTag));
            } else
            {
                // Reach out and Catch a Word
                yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(StartRoundIntro(), Settings.CoreGameCoroutineTag));
            }
        }

        /***********************************************
         *                Inactivity
         ***********************************************/

        protected override IPromise WA0InactivitySequence()
        {
            // Lights only the first empty slot, speaks the hint for that slot, has the chickadee
            // say the word, says "here", and then relights every box so the lights end in their
            // normal state.
            return PromiseUtilities.Sequence(() => ShineSpecificSpotlight(), () => PlaySound(GetDragLetterAudio(), true), ChickeeTapClosed, 
                () => PlaySound(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord)), () => PlaySound(Settings.NarratorVoKeys.Here),
                () => ShineAllSpotlights());
        }

        /// <summary>
        /// Same chain as the WA0 hint, so both idle levels give identical help.
        /// </summary>
        protected override IPromise WA1InactivitySequence()
        {
            return PromiseUtilities.Sequence(() => ShineSpecificSpotlight(), () => PlaySound(GetDragLetterAudio(), true), ChickeeTapClosed,
                () => PlaySound(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord)), () => PlaySound(Settings.NarratorVoKeys.Here),
                () => ShineAllSpotlights());
        }

        /// <summary>
        /// Scans the drop targets in order and lights only the first one without a tile. Example:
        /// slots 0 and 1 filled and slot 2 empty lights only box 2. When every slot is filled the
        /// lights are left as they are. The promise always resolves at once.
        /// </summary>
        private IPromise ShineSpecificSpotlight()
        {
            for (var i = 0; i < WorldController.BirdHouse.AllDropTargets.Length; i++)
            {
                if (WorldController.BirdHouse.AllDropTargets[i].GetTileInUse() == null)
                {
                    WorldController.BirdHouse.DisableAllBoxLights();
                    WorldController.BirdHouse.EnableBoxLight(i);

                    return Promise.Resolved();
                }
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// Resolved promise so the relight can be used as the last step of a
        /// PromiseUtilities.Sequence.
        /// </summary>
        private IPromise ShineAllSpotlights()
        {
            WorldController.BirdHouse.EnableAllBoxLights();
            return Promise.Resolved();
        }

        /// <summary>
        /// The WA2 level adds no idle prompt; the guided drag sequence supplies its own.
        /// </summary>
        protected override IPromise WA2InactivitySequence()
        {
            return Promise.Resolved();
        }

        /// <summary>
        /// Maps the index of the first empty drop target to a narration key: 0 gives the
        /// first-letter line, 1 the middle-letter line, 2 the last-letter line. Slots 0 and 2 use
        /// the "letter or letters" wording when the word has any double letters, while slot 1 never
        /// does. Example: slot 0 filled and slot 1 empty gives DragTheMiddleLetterOfTheWord. An
        /// index of 3 or more, or no empty slot, returns an empty string.
        /// </summary>
        private string GetDragLetterAudio()
        {
            for (var i = 0; i < WorldController.BirdHouse.AllDropTargets.Length; i++)
            {
                if (WorldController.BirdHouse.AllDropTargets[i].GetTileInUse() == null)
                {
                    switch (i)
                    {
                        case 0:
                            if (!PlayerDataService.AreThereAnyDoubleLetters())
                            {
                                return Settings.NarratorVoKeys.DragTheFirstLetterOfTheWord;
                            } else
                            {
                                return Settings.NarratorVoKeys.DragTheFirstLetterOrLettersOfTheWord;
                            }
                        case 1:
                            return Settings.NarratorVoKeys.DragTheMiddleLetterOfTheWord;
                        case 2:
                            if (!PlayerDataService.AreThereAnyDoubleLetters())
                            {
                                return Settings.NarratorVoKeys.DragTheLastLetterOfTheWord;
                            }
                            else
                            {
                                return Settings.NarratorVoKeys.DragTheLastLetterOrLettersOfTheWord;
                            }
                        default:
                            return "";
                    }
                }
            }

            return "";
        }

        /***********************************************
         *                Round Tutorial
         ***********************************************/

        protected override IEnumerator<float> StartTutorial()
        {
            // Tutorial flow: the word is introduced, each letter is walked into its slot, the
            // phonemes are recited, the child blends with the slider, and finally the done button
            // is offered.
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.YouCanBuildTheWholeWord);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.HeyBird);

            // OpenFlag stays set through both readings of the word and is cleared only after the
            // plain reading.
            WorldController.Chickadee.SetBool(Chickadee.ChickadeeAnimationNames.OpenFlag, true);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.WhatsTheWord);

            WorldController.Chickadee.SetBool(Chickadee.ChickadeeAnimationNames.SpeakingFlag, true);

            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform, null, 1.5f);

            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordEmphasizedFormat, PlayerDataService.CurrentCorrectWord));

            WorldController.Chickadee.SetBool(Chickadee.ChickadeeAnimationNames.SpeakingFlag, false);

            WorldController.Chickadee.SetTrigger(Chickadee.ChickadeeAnimationNames.TapLargeTrigger);

            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);

            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));

            WorldController.Chickadee.SetBool(Chickadee.ChickadeeAnimationNames.OpenFlag, false);

            // Lights go off because TutorialDragSequence lights one box at a time as each letter
            // is taught.
            WorldController.BirdHouse.DisableAllBoxLights();

            // Start Drag Sequence
            yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(TutorialDragSequence(), Settings.CoreGameCoroutineTag));

            // Recite Letters
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.NowYouHave);

            WorldController.BirdHouse.EnableAllBoxLights();

            // Phoneme recital is awaited so the slider step cannot begin while letters are still
            // being read.
            yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.BirdHouse.RecitePhonemes(false, false), Settings.CoreGameCoroutineTag));

            // Coroutines tagged "SliderLerp" are killed first so the return-to-start motion is the
            // only one driving the slider.
            GameCoroutineService.KillAll("SliderLerp");
            GameCoroutineService.Run(ReturnSliderToStart(false), Settings.CoreGameCoroutineTag);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Letscheckouranswer);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Dragthesliderandblendthelettersoutloud);

            WorldController.ShowReadOutLoudIcon(true);

            // Placed tiles are unblocked but limited to tapping, so during the slider step the
            // child can tap letters without pulling them out of their slots.
            foreach (var tile in WorldController.BirdHouse.AllDropTargets)
            {
                if (tile.GetTileInUse() != null)
                {
                    tile.GetTileInUse().InputBlocked = false;
                    tile.GetTileInUse().OnlyAllowTapping = true;
                }
            }

            SliderLocked = false;

            WorldController.BirdHouse.SetTileAttractVFXEnabled(true);

            // The helping hand sweeps between the slider's left and right extremes to show the
            // drag gesture.
            WorldController.HelpingHand.TweenFromTo(WorldController.BirdHouse.SliderLeftExtreme.position, WorldController.BirdHouse.SliderRightExtreme.position, 0.5f, true, true);

            GameInactivityService.State = Inactivity.InactivityState.DragTheSlider;
            // PracticeGamesTutorialSliderAction marks that the tutorial is waiting on the slider.
            // The loop below polls once per frame with no timeout until
            // PracticeGamesTutorialSliderFinished becomes true.
            PracticeGamesTutorialSliderAction = true;

            while (!PracticeGamesTutorialSliderFinished)
            {
                yield return 0f;
            }

            // Tapping-only mode is lifted before all tile input is locked, so tiles do not keep
            // that restriction into later steps.
            foreach (var tile in WorldController.BirdHouse.AllDropTargets)
            {
                if (tile.GetTileInUse() != null)
                {
                    tile.GetTileInUse().OnlyAllowTapping = false;
                }
            }

            PracticeGamesTutorialSliderAction = false;

            GameInactivityService.State = Inactivity.InactivityState.None;

            HideHelpingHand();
            LockAllTileInput();

            // The slider is relocked so it cannot be dragged again after the blend step.
            SliderLocked = true;

            // The two half-second pauses space out the button enable and icon hide around the
            // success line.
            yield return GameCoroutineService.WaitForSeconds(0.5f);

            WorldController.BirdHouse.SetButtonEnabled(true);

            WorldController.ShowReadOutLoudIcon(false);

            yield return GameCoroutineService.WaitForSeconds(0.5f);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Wegotit);

            // Send Tiles Back Home
            GameCoroutineService.Run(ReturnSliderToStart(false), Settings.CoreGameCoroutineTag);
            WorldController.BirdHouse.TweenElkoninTilesBackToSlots();
            WorldController.BirdHouse.SetSliderTrigger(BirdHouse.SliderAnimationNames.LightOffTrigger);

            // The hand points at the done button. Tile input is locked and only the done button is
            // unlocked, so tapping the checkmark is the single action left open.
            WorldController.HelpingHand.Show(WorldController.BirdHouse.DoneButtonLocator.position, true);

            LockAllTileInput();
            DoneButtonLocked = false;

            GameInactivityService.State = Inactivity.InactivityState.TutorialTapCheckMark;
        }

        /***********************************************
         *                Word Communication
         ***********************************************/

        protected override WordBirdTile CreateBlendedWordTile()
        {
            // The large word tile is placed at word snap transform 1 and then parented there with
            // worldPositionStays false, so it sits at that transform's local origin.
            var tile = _tileFactory.Create<WordBirdTile>
                (WorldController.BirdHouse.GetWordTileSnapTransform(1, true).position, TileSize.Large, WorldController.BirdHouse.GetWordTileSnapTransform(1, true), TryToGetTileMaterial());

            // The last Setup argument is true only when WALevel is 0 and the module is below 8.
            // Example: module 5 at WALevel 0 gives true, while module 8, or any WALevel above 0,
            // gives false.
            tile.Setup(PlayerDataService.CurrentCorrectWord, WorldController.MainCamera, WorldController, true, false, (WALevel == 0 && WorldController.Settings.Module < 8));
            tile.IsDraggableEnabled = false;
            tile.InputBlocked = true;
            tile.SetParent(WorldController.BirdHouse.GetWordTileSnapTransform(1, true), worldPositionStays: false);
            // The tile starts hidden, non-draggable and input-blocked. It is still registered in
            // ActiveTiles so it is tracked with the other tiles.
            tile.gameObject.SetActive(false);
            tile.SetInactivityService(GameInactivityService);
            ActiveTiles.Add(tile);

            tile.SetBool(TileBool.IsLarge, true);

            return tile;
        }


        /***********************************************
         *                Wrong Answer
         ***********************************************/

        private void DiscardOnlyWordTiles()
        {
            // Only drop targets holding a tile are touched. Each such tile is removed from
            // ActiveTiles, destroyed, and its target reset, and empty targets are skipped.
            foreach (var dropTarget in WorldController.BirdHouse.AllDropTargets)
            {
                var tileInUse = dropTarget.GetTileInUse();

                if (tileInUse != null)
                {
                    // The cast expects every placed tile to be a WordBirdTile. The tile leaves
                    // ActiveTiles before being destroyed, so the list never holds a destroyed
                    // tile.
                    ActiveTiles.Remove((WordBirdTile)tileInUse);
                    tileInUse.Destroy();
                    dropTarget.Reset();
                }
            }
        }

        protected override System.Collections.Generic.IEnumerator<float> WA1Sequence()
        {
            // The analytics event is recorded before any audio, tagged with "WAF_" plus the
            // narration key and the current WALevel.
            var analyticsEvent = new LearningAnalytics.Events.FeedbackEvent($"WAF_{Settings.NarratorVoKeys.ThatDoesntSoundRight}", WALevel);
            _learningAnalyticsService.AddAnalyticsEvent(analyticsEvent);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ThatDoesntSoundRight);

            WorldController.Chickadee.SetBool(Chickadee.ChickadeeAnimationNames.OpenFlag, true);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ListenToTheSoundsInThisWord);

            WorldController.Chickadee.SetBool(Chickadee.ChickadeeAnimationNames.SpeakingFlag, true);

            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform, null, 1.5f);

            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordEmphasizedFormat, PlayerDataService.CurrentCorrectWord));

            WorldController.Chickadee.SetBool(Chickadee.ChickadeeAnimationNames.SpeakingFlag, false);
            WorldController.Chickadee.SetBool(Chickadee.ChickadeeAnimationNames.OpenFlag, false);

            // All boxes are relit before the final instruction because the child is now asked to
            // redo the whole word.
            WorldController.BirdHouse.EnableAllBoxLights();

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.DragTheLettersThatStand);

            // WA1Idle selects the WA1 level of idle prompting after this feedback.
            GameInactivityService.State = Inactivity.InactivityState.WA1Idle;
        }

        /// <summary>
        /// WA2 guides the child through every correct letter. The "almost right" line plays only
        /// when the caller asks for it, but the analytics event is logged either way.
        /// </summary>
        protected override IEnumerator<float> WA2Sequence(bool playThatsAlmostRight = false)
        {
            var analyticsEvent = new LearningAnalytics.Events.FeedbackEvent($"WAF_{Settings.NarratorVoKeys.ThatsAlmostRight}", WALevel);
            _learningAnalyticsService.AddAnalyticsEvent(analyticsEvent);

            if (playThatsAlmostRight)
            { 
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ThatsAlmostRight);
            }

            // Lights go off so WA2DragSequence can light one target at a time.
            WorldController.BirdHouse.DisableAllBoxLights();

            yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WA2DragSequence(), Settings.CoreGameCoroutineTag));

            WorldController.BirdHouse.EnableAllBoxLights();

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.TapTheCheckmark);

            // After the guided placement, the done button is the only unlocked input, with the
            // hand pointing at it and the idle state set to TapTheCheckMark.
            DoneButtonLocked = false;

            WorldController.HelpingHand.Show(WorldController.BirdHouse.DoneButtonLocator.position, true);

            GameInactivityService.State = Inactivity.InactivityState.TapTheCheckMark;

            yield return 0f;
        }

        /// <summary>
        /// Walks correct letter i to drop target i, one at a time. Letters with no matching tile
        /// are skipped without a prompt, and the index still ties letter i to slot i. Only indexes
        /// 0 to 2 get a position line; a later index still lights its box and waits for the drag.
        /// </summary>
        private IEnumerator<float> WA2DragSequence()
        {
            for (int i = 0; i < PlayerDataService.CorrectLetters.Length; i++)
            {
                var letterTile = GetWordBirdTileByLetter(PlayerDataService.CorrectLetters[i]);

                if (letterTile != null)
                {
                    letterTile.SetTargets(WorldController.BirdHouse.GetTargetTileDropTarget(i));
                    TileDropTarget target = WorldController.BirdHouse.GetSingleTargetTileDropTarget(i);
                    // The target's collider is enlarged to Big so the guided drop is easier to
                    // hit, and it is set back to Small once the tile lands.
                    target.ColliderType = TileDropTarget.ColliderTypes.Big;

                    letterTile.SetBool(TileBool.Celebrate, true);

                    PlayDelayedSound(Settings.SfxKeys.TileDance, 0.35f);

                    // Stores the letter being taught so DragItToTheXSpot can name it if the child
                    // goes idle during this step.
                    _inactivityLetter = letterTile.SoundId;

                    // The "s" argument makes the key plural for multi-letter sounds. Example:
                    // SoundId "sh" has length 2 and gives "s", while "b" gives "".
                    yield return WaitUntilSoundDone(string.Format(Settings.NarratorLetterKeys.NormalLetterFormat, letterTile.SoundId.Length > 1 ? "s" : "", letterTile.SoundId));

                    switch (i)
                    {
                        case 0:

                            yield return WaitUntilSoundDone(letterTile.SoundId.Length > 1 ? Settings.NarratorVoKeys.AreTheFirstLettersInTheWord : Settings.NarratorVoKeys.IsTheFirstLetterInTheWord);

                            WorldController.Chickadee.SetTrigger(Chickadee.ChickadeeAnimationNames.TapClosedTrigger);
                            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);

                            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));

                            WorldController.BirdHouse.EnableBoxLight(i);

                            // This placement prompt is not awaited, so it can still be playing
                            // when the child drops the tile. That is why the placement prompts are
                            // stopped after the drop.
                            PlaySound(letterTile.SoundId.Length > 1 ? Settings.NarratorVoKeys.Dragthemtothefirstspot : Settings.NarratorVoKeys.DragItToTheFirstSpot);

                            break;
                        case 1:
                            
                            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.IsTheMiddleLetterInTheWord);

                            WorldController.Chickadee.SetTrigger(Chickadee.ChickadeeAnimationNames.TapClosedTrigger);
                            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);

                            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));

                            WorldController.BirdHouse.EnableBoxLight(i);

                            PlaySound(Settings.NarratorVoKeys.DragItToTheMiddleSpot);

                            break;
                        case 2:
                            
                            yield return WaitUntilSoundDone(letterTile.SoundId.Length > 1 ? Settings.NarratorVoKeys.AreTheLastLettersInTheWord : Settings.NarratorVoKeys.IsTheLastLetterInTheWord);

                            WorldController.Chickadee.SetTrigger(Chickadee.ChickadeeAnimationNames.TapClosedTrigger);
                            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);

                            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));

                            WorldController.BirdHouse.EnableBoxLight(i);

                            PlaySound(letterTile.SoundId.Length > 1 ? Settings.NarratorVoKeys.Dragthemtothelastspot : Settings.NarratorVoKeys.DragItToTheLastSpot);

                            break;
                    }

                    // Lights box i even when no case above ran, that is, for an index of 3 or
                    // more.
                    WorldController.BirdHouse.EnableBoxLight(i);

                    UnlockSpecificTileInput(letterTile);

                    letterTile.SetBool(TileBool.Celebrate, false);

                    WorldController.HelpingHand.TweenFromTo(letterTile.CenterPosition, WorldController.BirdHouse.GetWordTileSnapTransform(i, false).position, 0.5f, true, true);

                    GameInactivityService.State = Inactivity.InactivityState.DragItToTheXSpot;

                    // There is no timeout. Dropping the tile on any target other than slot i keeps
                    // the loop waiting.
                    while (letterTile.CurrentTarget != WorldController.BirdHouse.GetSingleTargetTileDropTarget(i))
                    {
                        yield return 0f;
                    }

                    GameInactivityService.State = Inactivity.InactivityState.None;

                    target.ColliderType = TileDropTarget.ColliderTypes.Small;

                    // Stops every placement prompt variant, because any one of them may still be
                    // playing from the unawaited PlaySound above.
                    GameAudioService.Stop(Settings.NarratorVoKeys.DragItToTheFirstSpot);
                    GameAudioService.Stop(Settings.NarratorVoKeys.DragItToTheMiddleSpot);
                    GameAudioService.Stop(Settings.NarratorVoKeys.DragItToTheLastSpot);

                    GameAudioService.Stop(Settings.NarratorVoKeys.Dragthemtothefirstspot);
                    GameAudioService.Stop(Settings.NarratorVoKeys.Dragthemtothelastspot);

                    WorldController.BirdHouse.DisableBoxLight(i);
                    LockSpecificTileInput(letterTile);
                    WorldController.HelpingHand.Hide();

                    // The 0.75 second pause separates one letter's drop from the next letter's
                    // introduction.
                    yield return GameCoroutineService.WaitForSeconds(0.75f);
                }
            }

            // Input is locked at the end even if some letters were skipped, so no tile stays
            // draggable after the walk-through.
            LockAllTileInput();
        }

        /// <summary>
        /// Same walk-through as WA2DragSequence, except each placement prompt is awaited before the
        /// tile unlocks. Because of that, there is nothing to stop after the drop.
        /// </summary>
        private IEnumerator<float> TutorialDragSequence()
        {
            // For Each Letter of A Word
            for (int i = 0; i < PlayerDataService.CorrectLetters.Length; i++)
            {
                var letterTile = GetWordBirdTileByLetter(PlayerDataService.CorrectLetters[i]);

                if (letterTile != null)
                {
                    letterTile.SetTargets(WorldController.BirdHouse.GetTargetTileDropTarget(i));
                    TileDropTarget target = WorldController.BirdHouse.GetSingleTargetTileDropTarget(i);
                    target.ColliderType = TileDropTarget.ColliderTypes.Big;

                    letterTile.SetBool(TileBool.Celebrate, true);

                    PlayDelayedSound(Settings.SfxKeys.TileDance, 0.35f);

                    _inactivityLetter = letterTile.SoundId;

                    yield return WaitUntilSoundDone(string.Format(Settings.NarratorLetterKeys.NormalLetterFormat, letterTile.SoundId.Length > 1 ? "s" : "", letterTile.SoundId));

                    switch (i)
                    {
                        case 0:

                            yield return WaitUntilSoundDone(letterTile.SoundId.Length > 1 ? Settings.NarratorVoKeys.AreTheFirstLettersInTheWord : Settings.NarratorVoKeys.IsTheFirstLetterInTheWord);

                            WorldController.Chickadee.SetTrigger(Chickadee.ChickadeeAnimationNames.TapClosedTrigger);
                            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);

                            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));

                            WorldController.BirdHouse.EnableBoxLight(i);

                            yield return WaitUntilSoundDone(letterTile.SoundId.Length > 1 ? Settings.NarratorVoKeys.Dragthemtothefirstspot : Settings.NarratorVoKeys.DragItToTheFirstSpot);

                            break;
                        case 1:

                            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.IsTheMiddleLetterInTheWord);

                            WorldController.Chickadee.SetTrigger(Chickadee.ChickadeeAnimationNames.TapClosedTrigger);
                            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);

                            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));

                            WorldController.BirdHouse.EnableBoxLight(i);

                            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.DragItToTheMiddleSpot);

                            break;
                        case 2:

                            yield return WaitUntilSoundDone(letterTile.SoundId.Length > 1 ? Settings.NarratorVoKeys.AreTheLastLettersInTheWord : Settings.NarratorVoKeys.IsTheLastLetterInTheWord);

                            WorldController.Chickadee.SetTrigger(Chickadee.ChickadeeAnimationNames.TapClosedTrigger);
                            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);

                            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));

                            WorldController.BirdHouse.EnableBoxLight(i);

                            yield return WaitUntilSoundDone(letterTile.SoundId.Length > 1 ? Settings.NarratorVoKeys.Dragthemtothelastspot : Settings.NarratorVoKeys.DragItToTheLastSpot);

                            break;

                    }

                    // The tile is unlocked only after the full prompt has finished, so the child
                    // cannot drag while the instructions are still playing.
                    UnlockSpecificTileInput(letterTile);

                    WorldController.BirdHouse.EnableBoxLight(i);

                    letterTile.SetBool(TileBool.Celebrate, false);

                    WorldController.HelpingHand.TweenFromTo(letterTile.CenterPosition, WorldController.BirdHouse.GetWordTileSnapTransform(i, false).position, 0.5f, true, true);

                    GameInactivityService.State = Inactivity.InactivityState.DragItToTheXSpot;

                    while (letterTile.CurrentTarget != WorldController.BirdHouse.GetSingleTargetTileDropTarget(i))
                    {
                        yield return 0f;
                    }

                    GameInactivityService.State = Inactivity.InactivityState.None;

                    target.ColliderType = TileDropTarget.ColliderTypes.Small;

                    WorldController.BirdHouse.DisableBoxLight(i);
                    LockSpecificTileInput(letterTile);
                    WorldController.HelpingHand.Hide();

                    yield return GameCoroutineService.WaitForSeconds(0.75f);
                }
            }

            LockAllTileInput();
        }

        /***********************************************
         *                Submit Check
         ***********************************************/

        protected override IPromise SubmitButtonSequence()
        {
            // Waits 2 seconds, then plays the submit prompt, the chickadee tap, the word and the
            // checkmark reminder in order.
            return PromiseUtilities.Sequence(() => WaitForSecondsPromise(2), () => PlaySound(GetSubmitButtonVO(), true, true), ChickeeTapClosed, 
                () => PlaySound(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord)), () => PlaySound(Settings.NarratorVoKeys.TapTheCheckmark));
        }

        /***********************************************
         *                Drag it to the X Spot
         ***********************************************/

        protected override IPromise DragItToTheXSpot()
        {
            // Builds the idle hint from _inactivityLetter, which the two drag sequences assign
            // just before they set the DragItToTheXSpot state. A one-character letter such as "a"
            // uses the DragLetterXFormat line. A longer one such as "ch" says DragTheLetters and
            // then the plural letter key, where the length test always yields "s". Both versions
            // end with "here".
            Func<IPromise>[] sequenceCalls = new Func<IPromise>[0];

            if (_inactivityLetter.Length == 1)
            {
                sequenceCalls = new Func<IPromise>[] {
                () => PlaySound(string.Format(Settings.NarratorVoKeys.DragLetterXFormat, _inactivityLetter), true), () => PlaySound(Settings.NarratorVoKeys.Here) };
            } else
            {
                sequenceCalls = new Func<IPromise>[] { () => PlaySound(Settings.NarratorVoKeys.DragTheLetters, true), () => PlaySound(string.Format(Settings.NarratorLetterKeys.NormalLetterFormat, 
                    _inactivityLetter.Length > 1 ? "s" : "", _inactivityLetter)), () => PlaySound(Settings.NarratorVoKeys.Here) };
            }

            return PromiseUtilities.Sequence(sequenceCalls);
        }

        /***********************************************
         *                WA Reset
         ***********************************************/

        protected override void WA1Reset()
        {
            // Stops every clip that WA1Sequence may still be playing, plus ToTheBox, and clears
            // both chickadee flags.
            GameAudioService.Stop(Settings.NarratorVoKeys.ThatDoesntSoundRight);
            GameAudioService.Stop(Settings.NarratorVoKeys.ListenToTheSoundsInThisWord);
            GameAudioService.Stop(string.Format(Settings.ChickeeKeys.WordEmphasizedFormat, PlayerDataService.CurrentCorrectWord));
            GameAudioService.Stop(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));
            GameAudioService.Stop(Settings.NarratorVoKeys.DragTheLettersThatStand);
            GameAudioService.Stop(Settings.NarratorVoKeys.ToTheBox);

            WorldController.Chickadee.SetBool(Chickadee.ChickadeeAnimationNames.SpeakingFlag, false);
            WorldController.Chickadee.SetBool(Chickadee.ChickadeeAnimationNames.OpenFlag, false);

            // Relights all boxes and returns to WA1Idle, leaving the same state WA1Sequence ends
            // in.
            WorldController.BirdHouse.EnableAllBoxLights();

            GameInactivityService.State = Inactivity.InactivityState.WA1Idle;
        }
    }
}
