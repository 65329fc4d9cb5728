/*
 * Runs a word-selection round: the child picks a whole word tile and drops it into the bird
 * house's middle slot. An intro coroutine slides the tiles in, plays narrator and chickadee
 * prompts, starts the shared round intro and arms the inactivity hints. Two feedback levels
 * follow. The first repeats the prompt. The second shows the correct tile, waits until it is
 * placed, then splits the word into letter tiles and blends it back into one. Coroutines wait for
 * audio to finish, and the inactivity state each sequence leaves behind picks the next hint.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBird.Chickadee;
using CYDAVIK.Mastery.Reading.WordBird.Inactivity;
using CYDAVIK.Mastery.Reading.WordBird.WordTile;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using UnityEngine.Events;

namespace CYDAVIK.Mastery.Reading.WordBird.Gameplay
{
	internal class BossGameplayController : WordBirdGameplayControllerBase
	{
		/// <summary>
		/// The whole word always goes to drop target index 1, the middle slot; slots 0 and 2 are
		/// only used when the word is split during blending.
		/// </summary>
		protected override WordTile.TileDropTarget[] RoundTileTargets => WorldController.BirdHouse.GetTargetTileDropTarget(1);

		/// <summary>
		/// Sound waits run in order, so each prompt starts only after the previous clip ends.
		/// </summary>
		protected override IEnumerator<float> CommonIntro()
		{
			yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(TilesSlideIn(), Settings.CoreGameCoroutineTag));

			// Round index 0 gets the longer two-clip explanation; every later round only hears the
			// short find-the-word prompt.
			if (PlayerDataService.CurrentRoundIndex > 0)
			{
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.FindTheWord);
			}
			else
			{
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ThisTimeReadAllTheWords);
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.FindTheWordsTheBirdWants);
			}

			WorldController.Chickadee.SetTrigger(ChickadeeAnimationNames.TapClosedTrigger);
			MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);

			yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));

			// The shared round intro is started without being awaited, so the inactivity state
			// below is set right away rather than after that intro finishes.
			GameCoroutineService.Run(StartRoundIntro(), Settings.CoreGameCoroutineTag);
			GameInactivityService.State = InactivityState.WA0Idle;
		}

		/// <summary>
		/// The mildest idle hint repeats the prompt, taps the chickadee and speaks the target word.
		/// </summary>
		protected override IPromise WA0InactivitySequence()
		{
			return PromiseUtilities.Sequence(
				() => PlaySound(Settings.NarratorVoKeys.FindTheWord),
				() => ChickeeTapClosed(),
				() => PlaySound(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord)));
		}

		/// <summary>
		/// Adds a drag instruction after the spoken word, matching what WA1Sequence plays.
		/// </summary>
		protected override IPromise WA1InactivitySequence()
		{
			return PromiseUtilities.Sequence(
				() => PlaySound(Settings.NarratorVoKeys.FindTheWord),
				ChickeeTapClosed,
				() => PlaySound(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord)),
				() => PlaySound(Settings.NarratorVoKeys.DragItToTheBox));
		}

		/// <summary>
		/// The strongest idle hint opens with the bird-wants-the-word line and ends with the
		/// drag-this-word instruction used in WA2Sequence.
		/// </summary>
		protected override IPromise WA2InactivitySequence()
		{
			return PromiseUtilities.Sequence(
				() => PlaySound(Settings.NarratorVoKeys.TheBirdWantsTheWord),
				ChickeeTapClosed,
				() => PlaySound(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord)),
				() => PlaySound(Settings.NarratorVoKeys.DragThisWordToTheBox));
		}

		/// <summary>
		/// Resolves immediately, so any base sequence awaiting this step continues with no extra
		/// prompt.
		/// </summary>
		protected override IPromise DragItToTheXSpot()
		{
			return Promise.Resolved();
		}

		/// <summary>
		/// Maps Position 0, 1 and 2 to the first, middle and last letter drag prompts; any other
		/// value takes the default branch.
		/// </summary>
		string GetDragLetterAudio()
		{
			switch (PlayerDataService.Position)
			{
				case 0:
					return Settings.NarratorVoKeys.DragTheFirstLetterOfTheWord;
				case 1:
					return Settings.NarratorVoKeys.DragTheMiddleLetterOfTheWord;
				case 2:
					return Settings.NarratorVoKeys.DragTheLastLetterOfTheWord;
				default:
					return "";
			}
		}

		/// <summary>
		/// Stops every clip WA1Sequence can be playing, including the emphasized word, before
		/// dropping back to the WA1 idle state.
		/// </summary>
		protected override void WA1Reset()
		{
			GameAudioService.Stop(Settings.NarratorVoKeys.ThatDoesntSoundRight);
			GameAudioService.Stop(Settings.NarratorVoKeys.FindTheWord);
			GameAudioService.Stop(string.Format(Settings.ChickeeKeys.WordEmphasizedFormat, PlayerDataService.CurrentCorrectWord));
			GameAudioService.Stop(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));
			GameAudioService.Stop(Settings.NarratorVoKeys.DragItToTheBox);

			GameInactivityService.State = InactivityState.WA1Idle;
		}

		protected override IEnumerator<float> WA1Sequence()
		{
			// The analytics event is logged before any audio, so it is recorded even if the
			// coroutine is killed mid-sequence.
			var fe = new FeedbackEvent($"WAF_{Settings.NarratorVoKeys.ThatDoesntSoundRight}", WALevel);
			_learningAnalyticsService.AddAnalyticsEvent(fe);

			yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ThatDoesntSoundRight);
			yield return WaitUntilSoundDone(Settings.NarratorVoKeys.FindTheWord);
			WorldController.Chickadee.SetTrigger(ChickadeeAnimationNames.TapClosedTrigger);
			MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);

			yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));
			yield return WaitUntilSoundDone(Settings.NarratorVoKeys.DragItToTheBox);

			GameInactivityService.State = InactivityState.WA1Idle;
		}

		/// <summary>
		/// The playThatsAlmostRight flag is not read here.
		/// </summary>
		protected override IEnumerator<float> WA2Sequence(bool playThatsAlmostRight = false)
		{
			var fe = new FeedbackEvent($"WAF_{Settings.NarratorVoKeys.TheBirdWantsTheWord}", WALevel);
			_learningAnalyticsService.AddAnalyticsEvent(fe);

			yield return WaitUntilSoundDone(Settings.NarratorVoKeys.TheBirdWantsTheWord);

			// Looks up the tile holding the current correct word; later steps animate it, point
			// the helping hand from it and unlock only it.
			WordBirdTile correctTile = GetWordBirdTileByLetter(PlayerDataService.CurrentCorrectWord);

			WorldController.Chickadee.SetTrigger(ChickadeeAnimationNames.TapClosedTrigger);
			correctTile.SetBool(TileBool.Celebrate, true);
			PlayDelayedSound(Settings.SfxKeys.TileDance, .35f);
			MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);

			yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));
			yield return WaitUntilSoundDone(Settings.NarratorVoKeys.DragThisWordToTheBox);

			// The hand moves from the tile's centre to the middle slot's snap point over half a
			// second, showing the exact drop.
			WorldController.HelpingHand.TweenFromTo(correctTile.CenterPosition, WorldController.BirdHouse.GetWordTileSnapTransform(1, false).position, .5f);

			correctTile.SetBool(TileBool.Celebrate, false);
			UnlockSpecificTileInput(correctTile);
			GameInactivityService.State = InactivityState.WA2Idle;

			// Polls once per frame until the unlocked tile reports a target, meaning the child has
			// placed it.
			while (correctTile.CurrentTarget == null)
			{
				yield return 0;
			}

			WorldController.HelpingHand.Hide();
			// Input and the done button are locked and idle hints are switched off, so nothing
			// interrupts the blending demo.
			LockAllTileInput();
			WorldController.BirdHouse.SetButtonEnabled(false);
			GameInactivityService.State = InactivityState.None;

			yield return GameCoroutineService.WaitForSeconds(1);
			yield return WaitUntilSoundDone(Settings.NarratorVoKeys.LetsSoundItOut);
			yield return GameCoroutineService.WaitForSeconds(1);

			yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WASoundBlending(), Settings.CoreGameCoroutineTag));

			yield return WaitUntilSoundDone(Settings.NarratorVoKeys.TapTheCheckmark);

			// Submission is re-enabled only after blending and the checkmark prompt, with the hand
			// pointing at the done button.
			DoneButtonLocked = false;
			WorldController.BirdHouse.SetButtonEnabled(true);
			WorldController.HelpingHand.Show(WorldController.BirdHouse.DoneButtonLocator.position);
			GameInactivityService.State = InactivityState.TapTheCheckMark;
		}

		protected override WordBirdTile CreateBlendedWordTile()
		{
			// Returns the tile already sitting in the middle slot instead of building a new one;
			// the cast fails if that tile is not a WordBirdTile.
			return (WordBirdTile)WorldController.BirdHouse.AllDropTargets[1].GetTileInUse();
		}

		/// <summary>
		/// Creates one tap-only tile per letter and puts each into the drop target and snap point
		/// at the same index, so spawnPositions needs at least as many entries as tileContent.
		/// </summary>
		List<WordBirdTile> MakeBirdHouseTiles(string[] tileContent, Vector3[] spawnPositions)
		{
			var birdHouseTiles = new List<WordBirdTile>();

			for (var i = 0; i < tileContent.Length; i++)
			{
				// An empty entry leaves that slot without a tile, but i still advances, so the
				// later letters keep their slot indexes.
				if (tileContent[i] == "")
				{
					continue;
				}

				var tileSize = TileSizeFromContent(tileContent[i]);
				var tile = _tileFactory.Create<WordBirdTile>(spawnPositions[i], tileSize, WorldController.BirdHouse.GetWordTileSnapTransform(i), TryToGetTileMaterial());
				tile.Setup(tileContent[i], WorldController.MainCamera, WorldController);

				WorldController.BirdHouse.AllDropTargets[i].AddTile(tile);
				tile.IsDraggableEnabled = false;
				tile.OnlyAllowTapping = true;
				tile.SetParent(WorldController.BirdHouse.GetWordTileSnapTransform(i));
				tile.SetInactivityService(GameInactivityService);

				birdHouseTiles.Add(tile);

				SetAnimatorIsLargeParameter(tileSize, tile);
			}

			return birdHouseTiles;
		}

		protected override string GetSubmitButtonVO()
		{
			return Settings.NarratorVoKeys.IfYouThinkThisIsTheWord;
		}

		/// <summary>
		/// Hides the whole-word tile, shows its letters in three slots, plays the blend, then swaps
		/// the whole word back in.
		/// </summary>
		IEnumerator<float> WASoundBlending()
		{
			WordBirdTile mergedTile = CreateBlendedWordTile();

			List<WordBirdTile> birdHouseTiles = MakeBirdHouseTiles(PlayerDataService.CorrectLetters, new[] {
				WorldController.BirdHouse.GetWordTileSnapTransform(0).position,
				WorldController.BirdHouse.GetWordTileSnapTransform(1).position,
				WorldController.BirdHouse.GetWordTileSnapTransform(2).position });

            // The merged tile is hidden rather than removed, so the same object can be shown again
            // and put back into slot 1 once blending ends.
            mergedTile.gameObject.SetActive(false);
			WorldController.BirdHouse.TweenTilesToSpecialLocators(birdHouseTiles);

			yield return WaitUntilSoundDone(Settings.SfxKeys.TilesSeparate);
			yield return GameCoroutineService.WaitForSeconds(1);

			// Module 5 and above gets the short blending animation; lower modules get the long
			// one.
			if (WorldController.Settings.Module >= 5)
			{
				yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.BirdHouse.ShortSoundBlending(), Settings.CoreGameCoroutineTag));
			}
			else
			{
				yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.BirdHouse.LongSoundBlending(), Settings.CoreGameCoroutineTag));
			}

			// Letter tiles are hidden and the merged tile is re-added to slot 1 before the morph
			// effect, so the poof reveals the whole word.
			mergedTile.gameObject.SetActive(true);
			HideElkoninBoxTiles();
			WorldController.BirdHouse.AllDropTargets[1].AddTile(mergedTile);
			GameInactivityService.State = InactivityState.None;

			WorldController.BirdHouse.PlayTileMorphVFX();
			yield return WaitUntilSoundDone(Settings.SfxKeys.Poof);

			WorldController.Chickadee.SetBool(ChickadeeAnimationNames.OpenFlag, true);
			yield return GameCoroutineService.WaitForSeconds(1);

			WorldController.Chickadee.SetBool(ChickadeeAnimationNames.SpeakingFlag, true);
			MakeAllTilesLookAt(WorldController.Chickadee.MyTransform, killLookAfterSeconds: 1.5f);
			yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordEmphasizedFormat, PlayerDataService.CurrentCorrectWord));

			WorldController.Chickadee.SetBool(ChickadeeAnimationNames.SpeakingFlag, false);
			WorldController.Chickadee.SetTrigger(ChickadeeAnimationNames.TapLargeTrigger);
			MakeAllTilesLookAt(WorldController.Chickadee.MyTransform);
			yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));
			WorldController.Chickadee.SetBool(ChickadeeAnimationNames.OpenFlag, false);

			// Running slider coroutines are killed before the slider is sent back to its start, so
			// two tweens never drive it at once.
			GameCoroutineService.KillAll("SliderLerp");
			GameCoroutineService.Run(ReturnSliderToStart(false), Settings.CoreGameCoroutineTag);		
		}
	}
}
