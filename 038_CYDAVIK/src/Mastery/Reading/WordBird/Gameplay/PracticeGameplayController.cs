/*
 * Runs the practice version of the letter-building round: the narrated intro, a scripted tutorial
 * walkthrough, wrong-answer feedback at two help levels, and spoken inactivity reminders. The
 * player's job is to drag the tile for the missing letter or letters into the birdhouse box at
 * PlayerDataService.Position, where 0 is first, 1 is middle and 2 is last. Coroutines yielding
 * floats set their pace by waiting for voice clips to finish, and they detect a drop by polling a
 * tile's CurrentTarget each frame. Each step ends by setting GameInactivityService.State, which
 * selects the next reminder or prompt. Input locks, SliderLocked and DoneButtonLocked are toggled
 * in a fixed order so the player can only do the action being narrated.
 */
namespace CYDAVIK.Mastery.Reading.WordBird.Gameplay
{
    using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
    using CYDAVIK.Mastery.Reading.WordBird.Chickadee;
    using CYDAVIK.Mastery.Reading.WordBird.Inactivity;
    using CYDAVIK.Promises.V1.Core;
    using CYDAVIK.Promises.V1.Interfaces;
    using System.Collections.Generic;
    using WordTile;

    /// <summary>
    /// Overrides the base controller's round, tutorial, feedback and inactivity hooks for rounds
    /// where the player fills only the box at the current position.
    /// </summary>
    internal class PracticeGameplayController : WordBirdGameplayControllerBase
    {
        /// <summary>
        /// Limits valid drops to the target for the current position, so tiles can only land in the
        /// missing-letter box.
        /// </summary>
        protected override TileDropTarget[] RoundTileTargets => WorldController.BirdHouse.GetTargetTileDropTarget(PlayerDataService.Position);

        /// <summary>
        /// The first round asks the player to build the word. Later rounds greet the bird, ask for
        /// the word and pause half a second. Every round then has the chickadee tap and say the
        /// word.
        /// </summary>
        protected override IEnumerator<float> StartRoundIntro()
        {
            if (PlayerDataService.CurrentRoundIndex == 0)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.BuildTheWord, 0.25f);
            }
            else
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.HeyBird, 0.25f);
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.WhatsTheWord, 0.25f);
                yield return GameCoroutineService.WaitForSeconds(0.5f);
            }

            // The trigger is set before the word clip so the tap animation and the voice start
            // together, with the tiles turned toward the bird.
            WorldController.Chickadee.SetTrigger(ChickadeeAnimationNames.TapClosedTrigger);
            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);
            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord), 0.25f);

            // The base intro runs as its own tagged coroutine and is not awaited, so this method
            // finishes right away. Inactivity then starts at the WA0Idle level.
            GameCoroutineService.Run(base.StartRoundIntro(), Settings.CoreGameCoroutineTag);
            GameInactivityService.State = InactivityState.WA0Idle;
        }

        /// <summary>
        /// Level-0 reminder: the position-specific drag prompt, then the bird taps and says the
        /// word, then "to the box".
        /// </summary>
        protected override IPromise WA0InactivitySequence()
        {
            return Utilities.PromiseUtilities.Sequence(
                () => PlaySound(GetDragLetterAudio(), true),
                ChickeeTapClosed,
                () => PlaySound(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord)),
                () => PlaySound(Settings.NarratorVoKeys.ToTheBox)
            );
        }

        /// <summary>
        /// Level-1 reminder, with the same four steps as WA0InactivitySequence.
        /// </summary>
        protected override IPromise WA1InactivitySequence()
        {
            return Utilities.PromiseUtilities.Sequence(
                () => PlaySound(GetDragLetterAudio(), true),
                ChickeeTapClosed,
                () => PlaySound(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord)),
                () => PlaySound(Settings.NarratorVoKeys.ToTheBox)
            );
        }

        /// <summary>
        /// Resolves at once, so no reminder plays at this level; WA2Sequence and WA2Interruptable
        /// do their own prompting.
        /// </summary>
        protected override IPromise WA2InactivitySequence()
        {
            return Promise.Resolved();
        }

        /// <summary>
        /// Resolves at once, so the base drag prompt is skipped in practice rounds.
        /// </summary>
        protected override IPromise DragItToTheXSpot()
        {
            return Promise.Resolved();
        }

        /// <summary>
        /// Maps the position to a narrator key. Positions 0 and 2 use the "letter or letters"
        /// wording when AreThereAnyDoubleLetters is true, and the middle position has only one
        /// wording. Any other position falls to the default branch.
        /// </summary>
        private string GetDragLetterAudio()
        {
            switch (PlayerDataService.Position)
            {
                case 0: return PlayerDataService.AreThereAnyDoubleLetters() ? Settings.NarratorVoKeys.DragTheFirstLetterOrLettersOfTheWord :
                        Settings.NarratorVoKeys.DragTheFirstLetterOfTheWord;
                case 1: return Settings.NarratorVoKeys.DragTheMiddleLetterOfTheWord;
                case 2: return PlayerDataService.AreThereAnyDoubleLetters() ? Settings.NarratorVoKeys.DragTheLastLetterOrLettersOfTheWord :
                        Settings.NarratorVoKeys.DragTheLastLetterOfTheWord;
                default: return "";
            }
        }

        /// <summary>
        /// Scripted walkthrough of one round in this order: the bird says the word, the box lights
        /// while the missing letter is announced, a helping hand shows the answer tile, the player
        /// drags it, the phonemes are recited, the player blends with the slider, and finally the
        /// hand points at the done button.
        /// </summary>
        protected override IEnumerator<float> StartTutorial()
        {
            // Moves the spotlights to where the tiles sit now, before any narration starts.
            WorldController.BirdHouse.UpdateSpotlightsToCurrentTilePositions();
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.HeyBird, 0.25f);
            WorldController.Chickadee.SetBool(ChickadeeAnimationNames.OpenFlag, true);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.WhatsTheWord, 0.25f);
            // SpeakingFlag stays on only while the emphasized word clip plays and is cleared right
            // after it.
            WorldController.Chickadee.SetBool(ChickadeeAnimationNames.SpeakingFlag, true);
            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform, null, 1.5f);
            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordEmphasizedFormat, PlayerDataService.CurrentCorrectWord), 0.25f);

            WorldController.Chickadee.SetBool(ChickadeeAnimationNames.SpeakingFlag, false);
            WorldController.Chickadee.SetTrigger(ChickadeeAnimationNames.TapLargeTrigger);
            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);
            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord), 0.25f);

            // The box light is on only while the missing-letter line plays. Modules 8 and above
            // pick the other clip variant.
            WorldController.BirdHouse.EnableBoxLight(PlayerDataService.Position);
            if (WorldController.Settings.Module >= 8)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Alettertileismissing, 0.25f);
            }
            else 
            { 
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ALetterIsMissingShocked, 0.25f);
            }
            WorldController.BirdHouse.DisableBoxLight(PlayerDataService.Position);
            // The position-specific question. A position outside 0 to 2 plays nothing here.
            switch (PlayerDataService.Position)
            {
                case 0:
                    if (WorldController.Settings.Module >= 8)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Whatisthefirstletterorlettersintheword, 0.25f);
                    }
                    else
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.WhatsTheFirstLetterInTheWord, 0.25f);
                    }
                    break;
                case 1: yield return WaitUntilSoundDone(Settings.NarratorVoKeys.WhatsTheMiddleLetterInTheWord, 0.25f); break;
                case 2: yield return WaitUntilSoundDone(Settings.NarratorVoKeys.WhatsTheLastLetterInTheWord, 0.25f); break;
            }

            WorldController.Chickadee.SetTrigger(ChickadeeAnimationNames.TapLargeTrigger);
            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);
            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord), 0.25f);
            WorldController.Chickadee.SetBool(ChickadeeAnimationNames.OpenFlag, false);

            // Finds the answer tile by PlayerDataService.Letter. The hand hovers over it, its
            // phoneme plays, and the hand hides, with 0.5 s between each step, so 1.5 s in all.
            WordBirdTile targetTile = GetWordBirdTileByLetter(PlayerDataService.Letter);
            WorldController.HelpingHand.Show(targetTile.CenterPosition, true);
            yield return GameCoroutineService.WaitForSeconds(0.5f);
            targetTile.PlayPhoneme();
            yield return GameCoroutineService.WaitForSeconds(0.5f);
            WorldController.HelpingHand.Hide();
            yield return GameCoroutineService.WaitForSeconds(0.5f);

            switch (PlayerDataService.Position) 
            {
                case 0: yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ThatsTheFirstSoundInTheWord, 0.25f);
                    break;
                case 1: yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ThatsTheMiddleSoundInTheWord, 0.25f);
                    break;
                case 2: yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ThatsTheLastSoundInTheWord, 0.25f);
                    break;
            }

            WorldController.Chickadee.SetTrigger(ChickadeeAnimationNames.TapClosedTrigger);
            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);
            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord), 0.25f);
            // Multi-letter answers get DragTheLetters followed by the letter-name clip. In this
            // branch Length is above 1, so "s" is the first format argument; for example, Letter
            // "sh" gives the arguments "s", "sh". Single letters use DragLetterXFormat.
            if (PlayerDataService.Letter.Length > 1)
            {
                yield return WaitUntilSoundDone(string.Format(Settings.NarratorVoKeys.DragTheLetters, PlayerDataService.Letter), 0.25f);
                yield return WaitUntilSoundDone(string.Format(Settings.NarratorLetterKeys.NormalLetterFormat, PlayerDataService.Letter.Length > 1 ? "s" : "", PlayerDataService.Letter), 0.25f);
            }
            else
            {
                yield return WaitUntilSoundDone(string.Format(Settings.NarratorVoKeys.DragLetterXFormat, PlayerDataService.Letter), 0.25f);
            }
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ToTheBox, 0.25f);



            // The tile's drop targets are set before its input is unlocked, so the first drag can
            // only land in the current box. The hand then tweens from the tile to the snap point.
            targetTile.SetTargets(WorldController.BirdHouse.GetTargetTileDropTarget(PlayerDataService.Position));
            WorldController.HelpingHand.TweenFromTo(
                targetTile.CenterPosition,
                WorldController.BirdHouse.GetWordTileSnapTransform(PlayerDataService.Position).position,
                0.5f,
                true,
                true);
            UnlockSpecificTileInput(targetTile);
            GameInactivityService.State = InactivityState.DragLetterXHere;

            // Polls every frame until the tile sits in a target. The tile is then locked so it
            // can't be dragged back out during the recitation.
            while (targetTile.CurrentTarget == null) { yield return 0; }
            GameInactivityService.State = InactivityState.None;
            LockSpecificTileInput(targetTile);
            WorldController.HelpingHand.Hide();
            yield return GameCoroutineService.WaitForSeconds(0.5f);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.NowYouHave, 0.25f);
            // The phoneme recitation runs as a tagged coroutine, and this method waits for it to
            // finish before the narration goes on.
            yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.BirdHouse.RecitePhonemes(), Settings.CoreGameCoroutineTag));
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Letscheckouranswer, 0.25f);
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Dragthesliderandblendthelettersoutloud, 0.25f);
            
            WorldController.ShowReadOutLoudIcon(true);
            // Each tile in a drop target gets its input back but only for tapping, so the player
            // can hear sounds while blending without pulling tiles out of the boxes.
            foreach (TileDropTarget item in WorldController.BirdHouse.AllDropTargets)
            {
                IWordBirdTile tile = item.GetTileInUse();
                if (tile != null)
                {
                    tile.InputBlocked = false;
                    tile.OnlyAllowTapping = true;
                }
            }
            // Unlocks the slider and starts the attract effect. The hand then sweeps from the
            // slider's left extreme to its right extreme to show the motion.
            SliderLocked = false;
            WorldController.BirdHouse.SetTileAttractVFXEnabled(true);
            WorldController.HelpingHand.TweenFromTo(
                WorldController.BirdHouse.SliderLeftExtreme.position,
                WorldController.BirdHouse.SliderRightExtreme.position, 
                0.5f,
                true,
                true);
            GameInactivityService.State = InactivityState.DragTheSlider;
            // The action flag is raised only while this wait is active. The loop exits once
            // PracticeGamesTutorialSliderFinished becomes true.
            PracticeGamesTutorialSliderAction = true;
            while (!PracticeGamesTutorialSliderFinished) {
                yield return 0;
            }
            // After blending, the flag, inactivity state, hand, tile input and slider are all
            // reset before the done button is enabled half a second later.
            PracticeGamesTutorialSliderAction = false;
            GameInactivityService.State = InactivityState.None;
            HideHelpingHand();
            LockAllTileInput();
            SliderLocked = true;
            yield return GameCoroutineService.WaitForSeconds(0.5f);
            WorldController.BirdHouse.SetButtonEnabled(true);
            WorldController.ShowReadOutLoudIcon(false);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Wegotit, 0.25f);
            // The slider return is started but not awaited, so it runs alongside the tiles
            // tweening back to their slots and the slider light turning off.
            GameCoroutineService.Run(ReturnSliderToStart(false), Settings.CoreGameCoroutineTag);
            WorldController.BirdHouse.TweenElkoninTilesBackToSlots();
            WorldController.BirdHouse.SetSliderTrigger(BirdHouse.SliderAnimationNames.LightOffTrigger);

            // The hand is shown at the done button and tiles are locked again before
            // DoneButtonLocked is cleared, so the checkmark is the only input left.
            WorldController.HelpingHand.Show(WorldController.BirdHouse.DoneButtonLocator.position, true);
            LockAllTileInput();
            DoneButtonLocked = false;
            GameInactivityService.State = InactivityState.TutorialTapCheckMark;
        }

        /// <summary>
        /// Builds the whole-word tile at slot 1's snap transform. The size is Large when the word
        /// is longer than 2 characters, so "cat" (3) gives Large and "at" (2) gives Medium. The
        /// last Setup argument is true only at WALevel 0 with a module below 8.
        /// </summary>
        protected override WordBirdTile CreateBlendedWordTile()
        {
            WordBirdTile tile = _tileFactory.Create<WordBirdTile>(
                WorldController.BirdHouse.GetWordTileSnapTransform(1, true).position,
                PlayerDataService.CurrentCorrectWord.Length > 2 ? TileSize.Large : TileSize.Medium,
                WorldController.BirdHouse.GetWordTileSnapTransform(1, true),
                TryToGetTileMaterial()
            );
            tile.Setup(
                PlayerDataService.CurrentCorrectWord,
                WorldController.MainCamera,
                WorldController, true, false,
                WALevel == 0 && WorldController.Settings.Module < 8);
            // The tile starts inactive and blocked, but it is added to ActiveTiles so it is
            // tracked with the other tiles. IsLarge is set whatever TileSize was chosen.
            tile.IsDraggableEnabled = false;
            tile.InputBlocked = true;
            tile.SetParent(WorldController.BirdHouse.GetWordTileSnapTransform(1, true));
            tile.gameObject.SetActive(false);
            tile.SetInactivityService(GameInactivityService);
            ActiveTiles.Add(tile);
            tile.SetBool(TileBool.IsLarge, true);
            return tile;
        }

        /// <summary>
        /// Walks every drop target and removes, destroys and resets the tile in each occupied one.
        /// The cast requires each held tile to be a WordBirdTile, or it throws
        /// InvalidCastException.
        /// </summary>
        private void DiscardOnlyWordTiles()
        {
            foreach (TileDropTarget item in WorldController.BirdHouse.AllDropTargets)
            {
                IWordBirdTile tile = item.GetTileInUse();
                if (tile != null)
                {
                    // Removal from ActiveTiles comes before Destroy, so the list never holds a
                    // destroyed tile.
                    ActiveTiles.Remove((WordBirdTile)tile);
                    tile.Destroy();
                    item.Reset();
                }
            }
        }


        /// <summary>
        /// Waits 2 seconds, plays the submit prompt, has the bird tap and say the word, then asks
        /// the player to tap the checkmark.
        /// </summary>
        protected override IPromise SubmitButtonSequence()
        {
            return Utilities.PromiseUtilities.Sequence(
                () => WaitForSecondsPromise(2),
                () => PlaySound(GetSubmitButtonVO(), true, true),
                ChickeeTapClosed,
                () => PlaySound(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord), false),
                () => PlaySound(Settings.NarratorVoKeys.TapTheCheckmark)
            );
        }

        /// <summary>
        /// Stops every clip that WA1Sequence or the reminder sequences may be playing, closes the
        /// bird and turns off the box light, so an interrupted sequence leaves no audio or lit box
        /// behind before returning to WA1Idle.
        /// </summary>
        protected override void WA1Reset()
        {
            GameAudioService.Stop(Settings.NarratorVoKeys.ThatDoesntSoundRight);
            GameAudioService.Stop(Settings.NarratorVoKeys.ListenToTheSoundsInThisWord);
            GameAudioService.Stop(string.Format(Settings.ChickeeKeys.WordEmphasizedFormat, PlayerDataService.CurrentCorrectWord));
            GameAudioService.Stop(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));
            GameAudioService.Stop(Settings.NarratorVoKeys.DragTheFirstLetterOfTheWord);
            GameAudioService.Stop(Settings.NarratorVoKeys.DragTheFirstLetterOrLettersOfTheWord);
            GameAudioService.Stop(Settings.NarratorVoKeys.DragTheMiddleLetterOfTheWord);
            GameAudioService.Stop(Settings.NarratorVoKeys.DragTheLastLetterOfTheWord);
            GameAudioService.Stop(Settings.NarratorVoKeys.DragTheLastLetterOrLettersOfTheWord);
            GameAudioService.Stop(Settings.NarratorVoKeys.ToTheBox);
            WorldController.Chickadee.SetBool(ChickadeeAnimationNames.SpeakingFlag, false);
            WorldController.Chickadee.SetBool(ChickadeeAnimationNames.OpenFlag, false);
            WorldController.BirdHouse.DisableBoxLight(PlayerDataService.Position);
            GameInactivityService.State = InactivityState.WA1Idle;
        }

        /// <summary>
        /// Level-1 wrong-answer feedback. The analytics event, keyed with a "WAF_" prefix plus the
        /// clip key and tagged with WALevel, is logged before any audio plays.
        /// </summary>
        protected override IEnumerator<float> WA1Sequence()
        {
            FeedbackEvent analyticsEvent = new FeedbackEvent($"WAF_{Settings.NarratorVoKeys.ThatDoesntSoundRight}", WALevel);
            _learningAnalyticsService.AddAnalyticsEvent(analyticsEvent);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ThatDoesntSoundRight, 0.25f);
            WorldController.Chickadee.SetBool(ChickadeeAnimationNames.OpenFlag, true);
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ListenToTheSoundsInThisWord, 0.25f);
            WorldController.Chickadee.SetBool(ChickadeeAnimationNames.SpeakingFlag, true);
            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform, null, 1.5f);
            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordEmphasizedFormat, PlayerDataService.CurrentCorrectWord), 0.25f);
            WorldController.Chickadee.SetBool(ChickadeeAnimationNames.SpeakingFlag, false);
            // The box stays lit through the position prompt, the word and "to the box", and is
            // turned off only at the end.
            WorldController.BirdHouse.EnableBoxLight(PlayerDataService.Position);

            // The same position-to-prompt choice as GetDragLetterAudio, played inline here and
            // awaited.
            switch (PlayerDataService.Position)
            {
                case 0: yield return WaitUntilSoundDone(
                        PlayerDataService.AreThereAnyDoubleLetters() ?
                        Settings.NarratorVoKeys.DragTheFirstLetterOrLettersOfTheWord
                        : Settings.NarratorVoKeys.DragTheFirstLetterOfTheWord, 0.25f);
                    break;
                case 1: yield return WaitUntilSoundDone(Settings.NarratorVoKeys.DragTheMiddleLetterOfTheWord, 0.25f);
                    break;
                case 2: yield return WaitUntilSoundDone(
                        PlayerDataService.AreThereAnyDoubleLetters() ?
                        Settings.NarratorVoKeys.DragTheLastLetterOrLettersOfTheWord
                        : Settings.NarratorVoKeys.DragTheLastLetterOfTheWord, 0.25f);
                    break;
            }
            

            WorldController.Chickadee.SetTrigger(ChickadeeAnimationNames.TapLargeTrigger);
            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);
            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord), 0.25f);
            WorldController.Chickadee.SetBool(ChickadeeAnimationNames.OpenFlag, false);
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ToTheBox, 0.25f);

            WorldController.BirdHouse.DisableBoxLight(PlayerDataService.Position);
            GameInactivityService.State = InactivityState.WA1Idle;
        }

        /// <summary>
        /// Level-2 feedback gives more help. After logging, it plays each correct letter's phoneme
        /// in order, waiting 1.35 s when PlayPhoneme reports a longer prompt and 1 s otherwise. For
        /// example, three letters with one long prompt take 3.35 s.
        /// </summary>
        protected override IEnumerator<float> WA2Sequence(bool playThatsAlmostRight = false)
        {
            FeedbackEvent analyticsEvent = new FeedbackEvent($"WAF_{Settings.NarratorVoKeys.Listen}", WALevel);
            _learningAnalyticsService.AddAnalyticsEvent(analyticsEvent);
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Listen, 0.25f);

            foreach (string letter in PlayerDataService.CorrectLetters)
            {
                // Blank entries in CorrectLetters are skipped, so they play no phoneme and add no
                // wait.
                if (letter != "")
                {
                    bool hasALongerPrompt = GetWordBirdTileByLetter(letter).PlayPhoneme(true);
                    yield return GameCoroutineService.WaitForSeconds(hasALongerPrompt ? 1.35f : 1f);
                }
            }

            // Chooses singular or plural wording from Letter's length for the first and last
            // positions. For example, "b" gives TheFirstLetterIs and "sh" gives
            // TheFirstLettersAre.
            switch (PlayerDataService.Position)
            {
                case 0: yield return WaitUntilSoundDone(PlayerDataService.Letter.Length == 1 ? Settings.NarratorVoKeys.TheFirstLetterIs :
                        Settings.NarratorVoKeys.TheFirstLettersAre, 0.25f);
                    break;
                case 1: yield return WaitUntilSoundDone(Settings.NarratorVoKeys.TheMiddleLetterIs, 0.25f);
                    break;
                case 2: yield return WaitUntilSoundDone(PlayerDataService.Letter.Length == 1 ? Settings.NarratorVoKeys.TheLastLetterIs :
                        Settings.NarratorVoKeys.TheLastLettersAre, 0.25f);
                    break;
            }

            yield return WaitUntilSoundDone(string.Format(Settings.NarratorLetterKeys.NormalLetterFormat, PlayerDataService.Letter.Length > 1 ? "s" : "", PlayerDataService.Letter), 0.25f);

            // The answer tile sounds its phoneme, flips for the chant, and flips back. The chant
            // uses the tile's SoundId for "sh", "th" and "ch", and otherwise Letter's first
            // character, so Letter "ss" chants "s".
            WordBirdTile targetTile = GetWordBirdTileByLetter(PlayerDataService.Letter);
            bool hasALongerPrompt2 = targetTile.PlayPhoneme(true);
            yield return GameCoroutineService.WaitForSeconds(hasALongerPrompt2 ? 1.35f : 1f);
            targetTile.SetTrigger(TileTrigger.Flip);
            if (targetTile.SoundId == "sh" || targetTile.SoundId == "th" || targetTile.SoundId == "ch")
            {
                yield return WaitUntilSoundDone(string.Format(Settings.NarratorChantKeys.ChantFormat, targetTile.SoundId), 0.25f);
            }
            else
            {
                yield return WaitUntilSoundDone(string.Format(Settings.NarratorChantKeys.ChantFormat, PlayerDataService.Letter[0].ToString()), 0.25f);
            }
            targetTile.SetTrigger(TileTrigger.FlipReturn);
            // The drag prompt runs under its own tag so it can be killed as soon as the tile
            // lands, even in the middle of a clip. The Stop calls that follow cut off any clip it
            // left playing.
            GameCoroutineService.Run(WA2Interruptable(targetTile), "WB_WA2_Tutorial");
            while (targetTile.CurrentTarget == null) { yield return 0; }

            GameCoroutineService.KillAll("WB_WA2_Tutorial");
            GameAudioService.Stop(string.Format(Settings.NarratorVoKeys.DragTheLetters, PlayerDataService.Letter));
            GameAudioService.Stop(string.Format(Settings.NarratorLetterKeys.NormalLetterFormat,
                PlayerDataService.Letter.Length > 1 ? "s" : "",
                PlayerDataService.Letter));
            GameAudioService.Stop(string.Format(Settings.NarratorVoKeys.DragLetterXFormat, PlayerDataService.Letter));
            GameAudioService.Stop(Settings.NarratorVoKeys.Here);
            WorldController.HelpingHand.Hide();
            // After the drop, all tiles are locked and the box light is turned off. After 0.3 s
            // the done button is unlocked, the hand points at it, and the checkmark prompt plays
            // without being awaited.
            LockAllTileInput();
            WorldController.BirdHouse.DisableBoxLight(PlayerDataService.Position);
            yield return GameCoroutineService.WaitForSeconds(0.3f);
            DoneButtonLocked = false;
            WorldController.HelpingHand.Show(WorldController.BirdHouse.DoneButtonLocator.position, true);
            PlaySound(Settings.NarratorVoKeys.TapTheCheckmark);
            GameInactivityService.State = InactivityState.TapTheCheckMark;
            yield return 0;
        }

        /// <summary>
        /// Input is unlocked before the narration starts, so the player can drop the tile at any
        /// point. If this coroutine is killed early, the hand tween and the DragLetterXHere state
        /// never happen.
        /// </summary>
        private IEnumerator<float> WA2Interruptable(WordBirdTile tile)
        {
            WorldController.BirdHouse.EnableBoxLight(PlayerDataService.Position);
            tile.SetTargets(WorldController.BirdHouse.GetTargetTileDropTarget(PlayerDataService.Position));
            UnlockSpecificTileInput(tile);
            // The same single-letter versus multi-letter prompt choice as the tutorial, here
            // followed by "here" instead of "to the box".
            if (PlayerDataService.Letter.Length > 1)
            {
                yield return WaitUntilSoundDone(string.Format(Settings.NarratorVoKeys.DragTheLetters, PlayerDataService.Letter), 0.25f);
                yield return WaitUntilSoundDone(string.Format(Settings.NarratorLetterKeys.NormalLetterFormat, PlayerDataService.Letter.Length > 1 ? "s" : "", PlayerDataService.Letter), 0.25f);
            }
            else
            {
                yield return WaitUntilSoundDone(string.Format(Settings.NarratorVoKeys.DragLetterXFormat, PlayerDataService.Letter), 0.25f);
            }
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Here, 0.25f);
            WorldController.HelpingHand.TweenFromTo(
                tile.CenterPosition,
                WorldController.BirdHouse.GetWordTileSnapTransform(PlayerDataService.Position).position,
                0.5f,
                true,
                true);
            GameInactivityService.State = InactivityState.DragLetterXHere;
        }
    }
}
