/*
 * Runs the practice mode of a sentence-building stage game as chains of coroutines that wait on
 * sound promises and animator state tags, then start the next step. PlayRoundIntroSequence finds
 * the scene objects, lays out the stage and subscribes to button events. The curtain tap spawns
 * the word tiles, and the ear button plays the sentence and unlocks dragging tiles onto bench
 * targets. A submit compares the bench with PlayerDataService.CorrectAnswer: a match leads to the
 * clap-o-meter and the next round or the level end, and a miss raises _waCounter and plays
 * feedback that becomes a guided build from the second miss.
 */
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.SentenceShow.GameData;
using CYDAVIK.Mastery.Reading.SentenceShow.GameWorld;
using CYDAVIK.Mastery.Reading.SentenceShow.WordTile;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SentenceShow.Gameplay
{
	/// <summary>
	/// Of its settings only BossLevel is read here; it chooses the five-light meter and is passed
	/// to SetRoundsToPass.
	/// </summary>
	internal class PracticeGameplayController : GameplayController<BasicGameplaySettings>
	{
		/// <summary>
		/// Every TileDropTarget Unity has loaded. It stays null until PlayRoundIntroSequence
		/// gathers it, and ResetForRound and ResetRound use that null to tell whether the intro has
		/// happened yet.
		/// </summary>
		TileDropTarget[] AllDropTargets;
		/// <summary>
		/// Scene object holding the animators, targets and positions used here; it is found by type
		/// in GetSpawnLocations, so the scene needs one SpawnLocator.
		/// </summary>
		public SpawnLocator SpawnLocations;
		/// <summary>
		/// Set on the first ear press outside the tutorial and not cleared here, so the "drag the
		/// words" instruction after the sentence plays once for this controller.
		/// </summary>
		bool _earButtonPressed = false;
		/// <summary>
		/// Whether the ear button was used in the current round. ResetForRound and HandleWAFeedback
		/// clear it so the next idle prompt asks for the ear again. It is set true on the second
		/// miss because the guided build plays the words itself.
		/// </summary>
		bool _earButtonPressedThisRound;

		/// <summary>
		/// Tiles spawned by SetupTiles for the current sentence, wherever they sit. It is null
		/// before the first curtain tap, which the reset and toggle helpers check for.
		/// </summary>
		public List<SentenceShowTile> ActiveTiles;
		/// <summary>
		/// Wrong submits in this round: 0 means a first try and 1 means one miss. It picks the
		/// feedback path, the applause level, the slow sentence audio and whether the round counts
		/// as passed. ResetRound puts it back to 0.
		/// </summary>
		private int _waCounter = 0;
		/// <summary>
		/// Pause in seconds placed between consecutive voice lines.
		/// </summary>
		private float _voDelay = 0.5f;
		/// <summary>
		/// Guards OnChoralSentencePlayed so the guided choral reading runs once per round;
		/// ResetRound clears it.
		/// </summary>
		private bool _choralSentencePlayed = false;
		/// <summary>
		/// Set from PlayerDataService.Action in SetupRounds and not set back to false here.
		/// Together with CurrentRoundIndex == 0 it marks the teaching round.
		/// </summary>
		bool _tutorialRound = false;
		/// <summary>
		/// Parent object of the green lights. It is chosen only when CurrentRoundIndex is 0 and
		/// kept for later rounds, so SetupRounds must have run at round 0 before it is enabled.
		/// </summary>
		GameObject LightGroup;
		/// <summary>
		/// Clap-o-meter lights, lit by index from 0 up. Its length must exceed the number of lights
		/// earned, since _greenLightCounter indexes it.
		/// </summary>
		GameObject[] GreenLights;
		/// <summary>
		/// Green lights earned so far. It grows on each first-try correct round and in the tutorial
		/// meter demo, and ResetRound does not clear it. ToggleGreenLightsUpToCounter relights that
		/// many lights at the start of each meter scene.
		/// </summary>
		int _greenLightCounter = 0;
		/// <summary>
		/// True from the end of the first-miss feedback until the slider prompt is played or
		/// cancelled; a submit also clears it.
		/// </summary>
		public bool WaPromptSlider;
		/// <summary>
		/// Holds the Time.time at which the round's tiles appeared; the correct submit subtracts it
		/// to get the round length for analytics.
		/// </summary>
		float _roundDuration;

		/// <summary>
		/// Praise lines for a first-try correct round that still leaves passes to earn.
		/// </summary>
		List<string> caFirstTry = new List<string>() { "narr_awesome", "narr_good_job", "narr_well_done" };
		/// <summary>
		/// Working copy of caFirstTry. Each use removes the line it plays, and the list refills
		/// when empty, so no line repeats until all three have been heard. Example: after
		/// "narr_good_job" two lines remain, and after three such rounds the list is empty and is
		/// refilled.
		/// </summary>
		List<string> exhaustiveListFirstTry = new List<string>();

		/// <summary>
		/// Which idle prompt PlayInactivity gives next. Scripted steps set it to the action they
		/// wait for, and taps on the ear, curtain or submit button set it to None.
		/// </summary>
		InactivityStates InactivityState;
		/// <summary>
		/// Last idle voice line started, kept so InterruptInactivityVO can stop it when the user
		/// acts.
		/// </summary>
		string _inactivityVO = string.Empty;

		protected override IPromise ResetForLevel()
		{
			base.ResetForLevel();

			return Promise.Resolved();
		}

		/// <summary>
		/// Level intro and outro resolve at once; the real intro runs from PlayRoundIntroSequence,
		/// and the outro runs from PlayLevelPassed or PlayLevelNotPassed.
		/// </summary>
		protected override IPromise PlayLevelIntroSequence()
		{
			return Promise.Resolved();
		}

		protected override IPromise PlayLevelOutroSequence(bool isSuccess)
		{
			return Promise.Resolved();
		}

		/// <summary>
		/// Locks the slider and clears the per-round ear flag at once, then leaves the rest to the
		/// ResetRound coroutine. The returned promise resolves before the curtains close.
		/// PlayCAFluentAudio calls this when another round follows.
		/// </summary>
		protected override IPromise ResetForRound()
		{
			base.ResetForRound();

			WorldController.SliderScript.AllowInputs = false;
			WorldController.SwiveledSubmitStand = false;
			_earButtonPressedThisRound = false;

			// AllDropTargets is null until the first PlayRoundIntroSequence, so a reset before the
			// intro does not start ResetRound.
			if(AllDropTargets != null)
				_gameCoroutineService.Run(ResetRound());

			return Promise.Resolved();
		}

		protected override IPromise PlayRoundIntroSequence()
		{
			// SpawnLocations must be found first because every following step reads it. The drop
			// targets are gathered before any tile spawns, so SetTargets gets the full list.
			GetSpawnLocations();
			GetAllDropTargets();

			SetupRounds();
			SetupBench();
			WorldController.StageAnimator.SetBool("MeterUp", true);

			// Registers this controller with the world and subscribes the button handlers; Dispose
			// removes the same handlers.
			WorldController.PracticeGameplayController = this;
			WorldController.EarButtonClicked += OnEarButtonClicked;
			WorldController.SubmitButtonClicked += OnSubmitButtonClicked;
			WorldController.CurtainButtonClicked += OnCurtainButtonClicked;
			WorldController.FloorButtonClicked += OnFloorButtonClicked;
			WorldController.TrayButtonClicked += OnTrayButtonClicked;
			WorldController.SliderScript.PlayChoralSentence += OnChoralSentencePlayed;
			// Hands the shared inactivity, audio, coroutine and analytics services to the slider
			// so both work against the same instances.
			WorldController.SliderScript.SetupServices(InactivityService, GameAudioService, WorldController as GameWorldController, _gameCoroutineService, LearningAnalyticsService);

			WorldController.StageAnimator.SetTrigger("SpeakerLSpeaker");
			WorldController.StageAnimator.SetTrigger("SpeakerRSpeaker");
			WorldController.ToggleEarButton(false);
			WorldController.StageAnimator.SetTrigger("LightT_Off");

			// The promise resolves at once; the intro keeps running as a coroutine and ends by
			// starting PlayRoundSetup.
			_gameCoroutineService.Run(PlayIntro());
			return Promise.Resolved();
		}

		/// <summary>
		/// Plays the opening show. It hides the slider, tray and curtain button and starts the
		/// intro animators, then waits for the GroundSpotOn tag before turning the spotlights on.
		/// It waits for SpotlightsOff and both the drumroll and welcome sounds before revealing the
		/// stage tiles. It ends by opening the curtain variant that fits the sentence and starting
		/// PlayRoundSetup.
		/// </summary>
		private IEnumerator<float> PlayIntro()
		{
			SpawnLocations.Slider.SetActive(false);
			SpawnLocations.AnswerTray.SetActive(false);
			WorldController.CurtainButtonTransform.gameObject.SetActive(false);
			SpawnLocations.ImgRenderer.sprite = null;
			SpawnLocations.SentenceShowImgHolder.SetActive(true);

			SpawnLocations.AudienceAnimator.SetTrigger("IntroHold");
			SpawnLocations.MainIntroAnimator.SetTrigger("IntroPlay");
			SpawnLocations.AudienceAnimator.SetTrigger("IntroPlay");
			SpawnLocations.GameCameraAnimator.SetTrigger("IntroPlay");
			WorldController.StageAnimator.SetTrigger("SpeakerLCelebrate");
			WorldController.StageAnimator.SetTrigger("SpeakerRCelebrate");

			foreach(Animator anim in SpawnLocations.IntroAnimators)
			{
				anim.SetTrigger("IntroPlay");
			}

			PlaySound("DSA_Tile_Intro_Audience_withemotes_SFX");
			PlaySound("DSA_Tiles_Intro_CameraTile_SFX");
			PlaySound("DSA_Tiles_Intro_SpotlightTile_SFX");

			// Polls once per frame until layer 0 of the intro animator reaches a state tagged
			// GroundSpotOn; if that tag never plays, the intro does not continue.
			while(!SpawnLocations.MainIntroAnimator.GetCurrentAnimatorStateInfo(0).IsTag("GroundSpotOn"))
				yield return 0;

			WorldController.StageAnimator.SetTrigger("LightT_Intro");

			foreach(Animator anim in SpawnLocations.Spotlights)
			{
				anim.SetTrigger("On");
			}
			WorldController.StageAnimator.SetTrigger("LightG_On");

			IPromise drumroll = PlaySound("DSA_DrumRoll_SFX");

			yield return _gameCoroutineService.WaitForSeconds(.75f);

			// Tutorial sessions hear an opening line and other sessions a welcome-back line, both
			// starting 0.75 seconds into the drumroll.
			IPromise welcome = _tutorialRound ? PlaySound("narr_its_time_for") : PlaySound("narr_welcome_back_to");

			while(!SpawnLocations.MainIntroAnimator.GetCurrentAnimatorStateInfo(0).IsTag("SpotlightsOff"))
				yield return 0;

			// Both promises must resolve before the spotlights turn off, so the longer of the two
			// sounds sets the pace.
			while(welcome.State != PromiseState.Resolved)
				yield return 0;
			while(drumroll.State != PromiseState.Resolved)
				yield return 0;

			foreach(Animator anim in SpawnLocations.Spotlights)
			{
				anim.SetTrigger("Off");
			}

			SpawnLocations.StageTileIntroMaster.gameObject.SetActive(true);
			// StageTileIntroAnimators needs at least two entries.
			SpawnLocations.StageTileIntroAnimators[0].SetTrigger("Intro01");
			SpawnLocations.StageTileIntroAnimators[1].SetTrigger("Intro02");
			_gameCoroutineService.Run(PlayDelayedSound(.5f, "DSA_OnStageTilesIntro_sfx"));

			WorldController.StageAnimator.SetTrigger("LightT_CelebrateNoLoop");

			// Answers of fewer than six words use the CurtainsOpen curtain, and six or more use
			// CurtainsBOpen. Closing clears both bools. Example: a five-word answer sets
			// CurtainsOpen.
			if (PlayerDataService.CorrectAnswer.Length < 6)
				WorldController.StageAnimator.SetBool("CurtainsOpen", true);
			else
				WorldController.StageAnimator.SetBool("CurtainsBOpen", true);

			yield return _gameCoroutineService.WaitForSeconds(.3f);

			PlaySound("DSA_CymbalCrash_SFX");

			yield return _gameCoroutineService.WaitForSeconds(.3f);

			PlaySound("narr_the_sentence_show");

			SpawnLocations.GameCameraAnimator.SetTrigger("InGame");

			PlaySound("little_curious_fun_quirky_30_Sec_Loop");

			// Not waited on: PlayIntro finishes here and PlayRoundSetup carries the flow.
			_gameCoroutineService.Run(PlayRoundSetup());
		}

		protected override IPromise PlayQuestionSequence()
		{
			return Promise.Resolved();
		}

		IPromise PlayCaSequence()
		{
			return Promise.Resolved();
		}

		IPromise CompleteCaSequence()
		{
			return Promise.Resolved();
		}

		IPromise PlayWaSequence()
		{
			return Promise.Resolved();
		}

		/// <summary>
		/// Only starts PlayInactivity and returns an already-resolved promise; the prompt itself
		/// runs as a coroutine.
		/// </summary>
		protected override IPromise OnInactiveThresholdReached()
		{
			_gameCoroutineService.Run(PlayInactivity());
			return Promise.Resolved();
		}

		/// <summary>
		/// Picks and plays one idle prompt. With the helping hand hidden, the prompt follows
		/// progress: first the ear button if it was not used this round, then the drag prompts
		/// while the bench has an empty slot, then the submit prompts. With the hand showing, the
		/// state a scripted step set is kept. The timer stays paused until the line finishes and
		/// the analytics event is logged.
		/// </summary>
		private IEnumerator<float> PlayInactivity()
		{
			// Default event for states with no voice line, such as None: "IP" is logged and
			// nothing plays.
			InactivityPromptEvent inactivityPrompt = new InactivityPromptEvent("IP", InactivityService.InactivityTimer);

			InactivityService.PauseTimer(true);

			if (!WorldController.HelpingHand.IsVisible)
			{
				if (!_earButtonPressedThisRound)
				{
					// Without an ear press the user has not heard this round's sentence, so that
					// prompt comes first, with the hand pointing at the ear button.
					InactivityState = InactivityStates.EarButtonWithHand;
				}else if(!IsBenchFull())
				{
					// Keeps an alternation already in progress, so two idle periods in a row play
					// Prompt1 and then Prompt2 rather than Prompt1 twice.
					if(InactivityState != InactivityStates.DragTilesAlternatePrompt1 && InactivityState != InactivityStates.DragTilesAlternatePrompt2)
						InactivityState = InactivityStates.DragTilesAlternatePrompt1;
				}
				else
				{
					// Same alternation for the submit prompts once every bench slot holds a tile.
					if(InactivityState != InactivityStates.SubmitAlternatePrompt1 && InactivityState != InactivityStates.SubmitAlternatePrompt2)
						InactivityState = InactivityStates.SubmitAlternatePrompt1;
				}
			}

			if(InactivityState == InactivityStates.Curtains)
			{
				inactivityPrompt = new InactivityPromptEvent("IP_TAP_THE_CURTAINS", InactivityService.InactivityTimer);
				_inactivityVO = "narr_tap_the_curtains_to_open_them";
				var promise = PlaySound(_inactivityVO);

				while(promise.State != PromiseState.Resolved)
					yield return 0;
			}
			else if(InactivityState == InactivityStates.EarButton)
			{
				inactivityPrompt = new InactivityPromptEvent("IP_TAP_THE_EAR_BUTTON", InactivityService.InactivityTimer);
				_inactivityVO = "narr_tap_the_ear_button";
				var promise = PlaySound(_inactivityVO);

				while(promise.State != PromiseState.Resolved)
					yield return 0;
			}
			else if(InactivityState == InactivityStates.EarButtonWithHand)
			{
				inactivityPrompt = new InactivityPromptEvent("IP_TAP_THE_EAR_BUTTON", InactivityService.InactivityTimer);
				_inactivityVO = "narr_tap_the_ear_button";
				var promise = PlaySound(_inactivityVO);

				while(promise.State != PromiseState.Resolved)
					yield return 0;

				// The hand appears at the ear button only after the voice line has finished.
				WorldController.HelpingHand.Show(false);

				var target = new Vector3(WorldController.EarButtonTransform.position.x, WorldController.EarButtonTransform.position.y, WorldController.EarButtonTransform.position.z);
				WorldController.HelpingHand.Show(target, true);
			}
			else if(InactivityState == InactivityStates.Slider)
			{
				inactivityPrompt = new InactivityPromptEvent("IP_DRAG_THE_SLIDER", InactivityService.InactivityTimer);
				_inactivityVO = "narr_drag_the_slider_and_read_out_loud";
				var promise = PlaySound(_inactivityVO);

				while(promise.State != PromiseState.Resolved)
					yield return 0;
			}
			else if(InactivityState == InactivityStates.DragWord)
			{
				inactivityPrompt = new InactivityPromptEvent("IP_DRAG_THE_WORD", InactivityService.InactivityTimer);
				_inactivityVO = "narr_drag_the_word_to_the_stage";
				var promise = PlaySound(_inactivityVO);

				while(promise.State != PromiseState.Resolved)
					yield return 0;
			}
			else if(InactivityState == InactivityStates.DragTilesAlternatePrompt1)
			{
				inactivityPrompt = new InactivityPromptEvent("IP_DRAG_THE_WORD", InactivityService.InactivityTimer);
				_inactivityVO = "narr_drag_the_words_to_the_stage_in_order_to_build_the_sentence";
				var promise = PlaySound(_inactivityVO);

				while(promise.State != PromiseState.Resolved)
					yield return 0;

				// Switches to the other prompt so the next idle period plays the ear reminder.
				// Prompt2 switches back, giving drag, ear, drag, ear.
				InactivityState = InactivityStates.DragTilesAlternatePrompt2;
			}
			else if(InactivityState == InactivityStates.DragTilesAlternatePrompt2)
			{
				inactivityPrompt = new InactivityPromptEvent("IP_TAP_THE_EAR_BUTTON", InactivityService.InactivityTimer);
				_inactivityVO = "narr_if_you_need_to_hear_the_sentence_again_tap_the_ear_button";
				var promise = PlaySound(_inactivityVO);

				while(promise.State != PromiseState.Resolved)
					yield return 0;

				InactivityState = InactivityStates.DragTilesAlternatePrompt1;
			}
			else if(InactivityState == InactivityStates.SubmitAlternatePrompt1)
			{
				inactivityPrompt = new InactivityPromptEvent("IP_TAP_THE_CHECKMARK", InactivityService.InactivityTimer);
				_inactivityVO = "narr_if_you_think_the_words_are_in_the_right_order_tap_the_checkmark";
				var promise = PlaySound(_inactivityVO);

				while(promise.State != PromiseState.Resolved)
					yield return 0;

				// Alternates with the slider reminder in the same way as the drag prompts.
				InactivityState = InactivityStates.SubmitAlternatePrompt2;
			}
			else if(InactivityState == InactivityStates.SubmitAlternatePrompt2)
			{
				inactivityPrompt = new InactivityPromptEvent("IP_DRAG_THE_SLIDER", InactivityService.InactivityTimer);
				_inactivityVO = "narr_drag_the_slider_and_read_out_loud_to_check_your_answer";
				var promise = PlaySound(_inactivityVO);

				while(promise.State != PromiseState.Resolved)
					yield return 0;

				InactivityState = InactivityStates.SubmitAlternatePrompt1;
			}
			else if(InactivityState == InactivityStates.Submit)
			{
				inactivityPrompt = new InactivityPromptEvent("IP_TAP_THE_CHECKMARK", InactivityService.InactivityTimer);
				_inactivityVO = "narr_tap_the_check_mark";
				var promise = PlaySound(_inactivityVO);

				while(promise.State != PromiseState.Resolved)
					yield return 0;
			}

			// Logged after the voice line, carrying the timer value captured when the event object
			// was created.
			LearningAnalyticsService.AddAnalyticsEvent(inactivityPrompt);
			InactivityService.PauseTimer(false);
		}

		/// <summary>
		/// Stops whichever idle line PlayInactivity started last; the curtain handler calls it so
		/// the prompt stops on the tap.
		/// </summary>
		public void InterruptInactivityVO()
		{
			GameAudioService.Stop(_inactivityVO, true);
		}

		/// <summary>
		/// Sorts the tile words longest first and sizes the stage from them. It must run before
		/// SetupTiles, which places the first bench target from the resulting stage-left position.
		/// </summary>
		private void SetupBench()
		{
			var words = PlayerDataService.TileWords;
			words = words.OrderByDescending(word => word.Length).ToArray();
			CalculateStageWidth(words);
		}

		/// <summary>
		/// Spawns one tile per word on a random platform. Bench targets are rebuilt and the first
		/// one is moved just inside the stage-left edge. Old targets are then reset and old tiles
		/// destroyed. Words and spawn transforms are shuffled separately, all tiles share one
		/// random color, and every tile starts with input blocked until the ear sequence frees it.
		/// </summary>
		private void SetupTiles()
		{
			SetupBenchTargets();

			var position = SpawnLocations.BenchTargets[0].transform.localPosition;
			// Offset by .004 from StageLeftPosition, which CalculateStageWidth set, so SetupBench
			// must have run for the same sentence.
			SpawnLocations.BenchTargets[0].transform.localPosition = new Vector3(SpawnLocations.StageLeftPosition.position.x + .004f, position.y, position.z);

			ResetAllDropTargets();
			DestroyAllTiles();

			// Copied into a new list so the shuffle reorders the copy and not
			// PlayerDataService.TileWords.
			var words = PlayerDataService.TileWords;
			List<string> wordsList = new List<string>();

			foreach(string word in words)
			{
				wordsList.Add(word);
			}

			wordsList.Shuffle();

			ActiveTiles = new List<SentenceShowTile>();

			// Also copied before shuffling. There must be at least as many spawn transforms as
			// words, since index i is used for both lists.
			var transformsArray = new List<Transform>(SpawnLocations.SpawnLocationArray);
			transformsArray.Shuffle();

			string tileColor = CollectionUtilities.RandomElement(new[] { "red", "blue", "teal", "yellow", "green", "pink", "purple" });

			UnityEngine.Debug.Log("Sentence count = " + wordsList.Count);

			for(int i = 0; i < wordsList.Count; i++)
			{
				TileSize size;

				// Tile size comes from letter count: one letter is Small, two is Medium, and three
				// or more is Large. For example "a" is Small, "is" Medium and "dog" Large;
				// CalculateStageWidth uses the same thresholds.
				int length = wordsList[i].Length;

				if(length < 2)
					size = TileSize.Small;
				else if(length < 3)
					size = TileSize.Medium;
				else
					size = TileSize.Large;

				SentenceShowTile tile = _tileFactory.Create<SentenceShowTile>(Vector3.zero, size, transformsArray[i], tileColor);

				tile.Setup(wordsList[i], WorldController.MainCamera, WorldController, SpawnLocations.BenchTargets, size, true);
				tile.SetTargets(AllDropTargets);

				// The platform index is the last character of the spawn transform's name minus
				// one, so a name ending in "3" gives platform 2. int.Parse throws if the name does
				// not end in a digit.
				int platform = int.Parse(transformsArray[i].gameObject.name.ToCharArray().Last().ToString()) - 1;
				tile.SetInt("toPlatformInt", platform);
				tile.SetInt("RandomInt", Random.Range(0, 2));
				tile.SetInt("IdleBreakInt", Random.Range(0, 5));
				tile.SetInt("LookToStageInt", platform);
				tile.SetInt("leavePlatformInt", platform);

				// The fourth platform, index 3, also sends the audience a Move trigger.
				if(platform == 3)
					SpawnLocations.AudienceAnimator.SetTrigger("Move");

				tile.SetParent(transformsArray[i], false);
				ActiveTiles.Add(tile);
				tile.transform.localPosition = Vector3.zero;
				tile.SetBool(TileBool.toPlatform, true);

				// Sound names count platforms from one: platform 2 plays
				// "DSA_Tiles_Stage_toPlatform_03".
				PlaySound("DSA_Tiles_Stage_toPlatform_0" + (platform + 1));
				tile.InputBlocked = true;
				// TilePosition starts as the platform index; GetPossibleTargetsInOrder then
				// renumbers it 0..n-1.
				tile.TilePosition = platform;
			}

			// The returned array is discarded here; the call is made for its renumbering of
			// TilePosition.
			GetPossibleTargetsInOrder();

			// Needs at least one word, or ActiveTiles[0] throws.
			ActiveTiles[0].RepositionColliders();
		}

		/// <summary>
		/// Bench size equals the answer length, and the first N entries of
		/// SpawnLocations.DropTargets become bench slots in order, so DropTargets must hold at
		/// least that many. Slot i is graded against CorrectAnswer[i].
		/// </summary>
		private void SetupBenchTargets()
		{
			SpawnLocations.BenchTargets = new TileDropTarget[PlayerDataService.CorrectAnswer.Length];

			for(int i = 0; i < PlayerDataService.CorrectAnswer.Length; i++)
			{
				SpawnLocations.BenchTargets[i] = SpawnLocations.DropTargets[i];
			}
		}

		/// <summary>
		/// True only when every bench slot holds a tile; a bench with no slots counts as full.
		/// </summary>
		public bool IsBenchFull()
		{
			for(int i = 0; i < SpawnLocations.BenchTargets.Length; i++)
			{
				if(!SpawnLocations.BenchTargets[i].HasTile)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Adds a width for each answer word from the first CorrectAnswer.Length entries of array,
		/// which are the longest words after SetupBench's sort. It then places the stage edges
		/// symmetrically about zero at 1.5 times half that sum. Example: words of 5, 2 and 1
		/// letters give 0.06289087 + 0.04436613 + 0.03 = 0.137257, so the left edge x is 0.137257 *
		/// 1.5 / 2 ≈ 0.1029 and the right edge x is -0.1029.
		/// </summary>
		private void CalculateStageWidth(string[] array)
		{
			float totalWidth = 0;

			for(int i = 0; i < PlayerDataService.CorrectAnswer.Length; i++)
			{
				int length = array[i].Length;

				if(length < 2)
					totalWidth += .03f;
				else if(length < 3)
					totalWidth += .04436613f;
				else
					totalWidth += .06289087f;
			}

			float leftPosition = ((totalWidth * 1.5f) / 2);

			UnityEngine.Debug.Log("Calculated Stage Width = " + leftPosition);

			SpawnLocations.StageLeftPosition.localPosition = new Vector3(leftPosition, SpawnLocations.StageLeftPosition.localPosition.y, SpawnLocations.StageLeftPosition.localPosition.z);
			SpawnLocations.StageRightPosition.localPosition = new Vector3(-leftPosition, SpawnLocations.StageRightPosition.localPosition.y, SpawnLocations.StageRightPosition.localPosition.z);

			// Slider limits sit inside the stage edges by 0.00085, or by 0.002 for answers of more
			// than five words; SetSliderPosition then applies them.
			float minMaxPadding = (.85f / 1000f);

			if(PlayerDataService.CorrectAnswer.Length > 5)
				minMaxPadding = (2f / 1000f);

			WorldController.SliderScript._minX = SpawnLocations.StageLeftPosition.position.x + minMaxPadding;
			WorldController.SliderScript._maxX = SpawnLocations.StageRightPosition.position.x - minMaxPadding;
			WorldController.SliderScript.SetSliderPosition();
		}

		/// <summary>
		/// Sets the tutorial flag and the rounds needed to pass, chooses the light group at round
		/// 0, and sets the sentence picture for the current round. It is called at the round intro,
		/// in ResetRound, and again in PlayRoundSetup at round 0. If SentenceFormat has no entry in
		/// Sprites, the renderer keeps its current sprite.
		/// </summary>
		void SetupRounds()
		{
			if(PlayerDataService.Action == "tutorial")
				_tutorialRound = true;

			PlayerDataService.SetRoundsToPass(Settings.BossLevel);

			if(PlayerDataService.CurrentRoundIndex == 0)
			{
				// Tutorial and boss levels use five lights and others four. The choice is made
				// only at round 0, so later rounds keep it.
				if(PlayerDataService.Action == "tutorial" || Settings.BossLevel)
				{
					LightGroup = SpawnLocations.LightGroup5;
					GreenLights = SpawnLocations.LightGroup5Array;
				}
				else
				{
					LightGroup = SpawnLocations.LightGroup4;
					GreenLights = SpawnLocations.LightGroup4Array;
				}

			}

			SpawnLocations.SentenceShowImgHolder.SetActive(false);
			Debug.Log(PlayerDataService.Sentence);

			if(Sprites.TryGetValue(PlayerDataService.SentenceFormat, out var sprite))
			{
				SpawnLocations.ImgRenderer.sprite = sprite;
			}

			// LightGroup is null here if round 0 was never set up, and this line then throws.
			LightGroup.SetActive(true);
		}

		/// <summary>
		/// Destroys every tile of the previous round; SetupTiles calls it before new tiles spawn
		/// and then replaces the ActiveTiles list.
		/// </summary>
		private void DestroyAllTiles()
		{
			UnityEngine.Debug.Log("Destroying all tiles.");

			if(ActiveTiles == null)
				return;

			foreach(SentenceShowTile tile in ActiveTiles)
			{
				if(tile != null)
					tile.Destroy();
			}
		}

		/// <summary>
		/// Skipped until the first tiles exist; after that every gathered target is reset, not only
		/// the bench slots.
		/// </summary>
		private void ResetAllDropTargets()
		{
			if(ActiveTiles == null)
				return;

			foreach(TileDropTarget target in AllDropTargets)
			{
				target.Reset();
			}
		}

		/// <summary>
		/// true frees input on every active tile, false blocks it.
		/// </summary>
		private void ToggleTileInput(bool toggle)
		{
			if(ActiveTiles == null)
				return;

			foreach(SentenceShowTile tile in ActiveTiles)
			{
				tile.InputBlocked = !toggle;
			}
		}

		/// <summary>
		/// Closes the curtains, resets the meter and waits 1.2 seconds for the close. It then
		/// clears per-round state and rebuilds the bench and rounds before starting PlayRoundSetup.
		/// Clearing ForceCorrectAnswer keeps the previous round's guided build from reaching the
		/// choral handler.
		/// </summary>
		IEnumerator<float> ResetRound()
		{
			WorldController.TrayHasBeenFilled = false;
			WorldController.StageAnimator.SetBool("CurtainsOpen", false);
			WorldController.StageAnimator.SetBool("CurtainsBOpen", false);
			PlaySound("DSA_Curtain_Opens-Closes_SFX");

			SpawnLocations.MeterConfetti.SetActive(false);
			WorldController.StageAnimator.SetTrigger("MeterGlowsOn");
			WorldController.StageAnimator.SetTrigger("NeedlePos0");
			SpawnLocations.GameCameraAnimator.SetTrigger("MeterZoomOut");
			PlaySound("DSA_ClapOMeter_Up_SFX");

			WorldController.SliderScript.AllowInputs = false;
			yield return _gameCoroutineService.WaitForSeconds(1.2f);

			if(AllDropTargets != null)
			{
				_waCounter = 0;
				_choralSentencePlayed = false;
				WorldController.ForceCorrectAnswer = false;
				SetupBench();
				SetupRounds();
				_gameCoroutineService.Run(PlayRoundSetup());
			}
		}

		/// <summary>
		/// Keeps only the correct prefix of the bench. Slots are checked left to right, ignoring
		/// case, and the first mismatch and every slot after it are emptied, whether those later
		/// tiles are right or not. Example: answer "the cat sat" with bench "the sat cat" keeps
		/// "the" and empties slots 1 and 2. Slots up to the first mismatch must hold tiles, since
		/// their TileText is read.
		/// </summary>
		private void SendAllIncorrectTilesHome()
		{
			bool clearTiles = false;

			for(int i = 0; i < SpawnLocations.BenchTargets.Length; i++)
			{
				if(clearTiles)
				{
					SpawnLocations.BenchTargets[i].RemoveTile();
					continue;
				}

				var answerTile = SpawnLocations.BenchTargets[i].GetTileInUse() as SentenceShowTile;

				string[] correctArray = PlayerDataService.CorrectAnswer;

				if(answerTile.TileText.ToLower() == correctArray[i].ToLower())
				{
					UnityEngine.Debug.Log("Tile " + i + " is correct.");
				}
				else
				{
					UnityEngine.Debug.Log("Incorrect tile found in slot: " + i);
					SpawnLocations.BenchTargets[i].RemoveTile();
					clearTiles = true;
				}
			}

			// Colliders are repositioned after tiles leave the bench, as SetupTiles does after
			// spawning.
			ActiveTiles[0].RepositionColliders();
		}

		/// <summary>
		/// Tutorial round 0 intro before the curtain prompt: applause with the speakers and
		/// audience celebrating, then the curtains close and the ready line plays. PlayRoundSetup
		/// runs it and waits for it.
		/// </summary>
		private IEnumerator<float> PlayTutorialIntro()
		{
			_gameCoroutineService.WaitForSeconds(_voDelay);
			IPromise applause = PlaySound("DSA_CA_Applause_Loud_SFX");

			WorldController.StageAnimator.SetTrigger("SpeakerLCelebrate");
			WorldController.StageAnimator.SetTrigger("SpeakerRCelebrate");
			WorldController.StageAnimator.SetTrigger("LightT_CelebrateNoLoop");

			PlayAudienceCelebrate(false);

			while(applause.State != PromiseState.Resolved)
				yield return 0;

			StopAudienceCelebrate();
			WorldController.StageAnimator.SetTrigger("SpeakerLOff");
			WorldController.StageAnimator.SetTrigger("SpeakerROff");
			WorldController.StageAnimator.SetTrigger("LightT_Off");
			yield return _gameCoroutineService.WaitForSeconds(_voDelay);

			WorldController.StageAnimator.SetBool("CurtainsOpen", false);
			WorldController.StageAnimator.SetBool("CurtainsBOpen", false);
			PlaySound("DSA_Curtain_Opens-Closes_SFX");
			yield return _gameCoroutineService.WaitForSeconds(_voDelay);

			IPromise ready = PlaySound("narr_ready_to_play");

			while(ready.State != PromiseState.Resolved)
				yield return 0;
		}

		/// <summary>
		/// Intro for round 0 outside the tutorial. It explains the clap-o-meter by lighting all
		/// green lights and playing the game-over and game-won sounds, then switches the lights off
		/// and closes the curtains. The idle timer is restarted after each step so no idle prompt
		/// fires during the long explanation.
		/// </summary>
		private IEnumerator<float> PlaySubsequentIntro()
		{
			InactivityService.RestartTimer();
			PlayAudienceCelebrate(false);
			IPromise applause = PlaySound("DSA_CA_Applause_Loud_SFX");
			WorldController.StageAnimator.SetTrigger("SpeakerLCelebrate");
			WorldController.StageAnimator.SetTrigger("SpeakerRCelebrate");

			while(applause.State != PromiseState.Resolved)
				yield return 0;

			StopAudienceCelebrate();
			WorldController.StageAnimator.SetTrigger("SpeakerLOff");
			WorldController.StageAnimator.SetTrigger("SpeakerROff");
			WorldController.StageAnimator.SetTrigger("LightT_Off");

			WorldController.StageAnimator.SetBool("MeterUp", false);
			SpawnLocations.GameCameraAnimator.ResetTrigger("MeterZoomOut");
			SpawnLocations.GameCameraAnimator.SetTrigger("MeterZoomIn");
			PlaySound("DSA_ClapOMeter_Down_SFX");

			InactivityService.RestartTimer();
			_gameCoroutineService.WaitForSeconds(_voDelay);

			IPromise remember = PlaySound("narr_remember_turn_on_all_the_green_lights");

			ToggleAllGreenLights(true);
			WorldController.StageAnimator.SetTrigger("MeterIntro");

			// LightGroup5, used by tutorial and boss levels, gets its own lights sound; other
			// groups get the default meter intro sound, 0.4 seconds after the animation starts.
			if(LightGroup != SpawnLocations.LightGroup5)
				_gameCoroutineService.Run(PlayDelayedSound(0.4f, "DSA_ClapMeterIntro_sfx"));
			else
				_gameCoroutineService.Run(PlayDelayedSound(0.4f, "DSA_5GreenLights_sfx"));

			while(remember.State != PromiseState.Resolved)
				yield return 0;

			// Waits for layer 5 of StageAnimator to reach a state tagged Finished, restarting the
			// idle timer every frame while it waits.
			while(!WorldController.StageAnimator.GetCurrentAnimatorStateInfo(5).IsTag("Finished"))
			{
				InactivityService.RestartTimer();
				yield return 0;
			}

			_gameCoroutineService.WaitForSeconds(_voDelay);
			InactivityService.RestartTimer();
			IPromise before = PlaySound("narr_before_you_hear_this_sound");

			while(before.State != PromiseState.Resolved)
				yield return 0;

			InactivityService.RestartTimer();
			_gameCoroutineService.WaitForSeconds(_voDelay);

			IPromise gameOver = PlaySound("DSA_Game_Over_Stinger_SFX");
			WorldController.StageAnimator.SetTrigger("SpeakerLCelebrate");
			WorldController.StageAnimator.SetTrigger("SpeakerRCelebrate");

			while(gameOver.State != PromiseState.Resolved)
				yield return 0;

			WorldController.StageAnimator.SetTrigger("SpeakerLOff");
			WorldController.StageAnimator.SetTrigger("SpeakerROff");
			InactivityService.RestartTimer();
			_gameCoroutineService.WaitForSeconds(_voDelay);

			IPromise winTheGame = PlaySound("narr_to_win_the_game");

			while(winTheGame.State != PromiseState.Resolved)
				yield return 0;

			InactivityService.RestartTimer();
			_gameCoroutineService.WaitForSeconds(_voDelay);

			WorldController.StageAnimator.SetTrigger("LightT_CelebrateNoLoop");
			PlayAudienceCelebrate(false);
			IPromise gameWon = PlaySound("DSA_Game_Won_SFX");
			WorldController.StageAnimator.SetTrigger("SpeakerLCelebrate");
			WorldController.StageAnimator.SetTrigger("SpeakerRCelebrate");

			while(gameWon.State != PromiseState.Resolved)
				yield return 0;

			StopAudienceCelebrate();
			SpawnLocations.GameCameraAnimator.SetTrigger("MeterZoomOut");
			WorldController.StageAnimator.SetBool("MeterUp", true);
			PlaySound("DSA_ClapOMeter_Meter_Move_SFX_Up");
			PlayAudienceCelebrate(false);
			WorldController.StageAnimator.SetTrigger("SpeakerLOff");
			WorldController.StageAnimator.SetTrigger("SpeakerROff");
			InactivityService.RestartTimer();
			yield return _gameCoroutineService.WaitForSeconds(_voDelay);
			ToggleAllGreenLights(false);

			InactivityService.RestartTimer();

			WorldController.StageAnimator.SetBool("CurtainsOpen", false);
			WorldController.StageAnimator.SetBool("CurtainsBOpen", false);

			PlaySound("DSA_Curtain_Opens-Closes_SFX");

			IPromise ready = PlaySound("narr_ready_to_play");

			while(ready.State != PromiseState.Resolved)
				yield return 0;

			InactivityService.RestartTimer();

			foreach(GameObject obj in GreenLights)
				obj.SetActive(false);

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);
			StopAudienceCelebrate();
		}

		/// <summary>
		/// Enables the ear button. In rounds 0 and 1 it also points the helping hand at the button
		/// and sets the EarButton prompt; from round 2 on, the inactivity state is left as it was.
		/// </summary>
		private void PointHelpingHandAtEar()
		{
			InactivityService.RestartTimer();
			WorldController.ToggleEarButton(true, true);

			if(PlayerDataService.CurrentRoundIndex > 1)
				return;

			WorldController.HelpingHand.Show(false);
			var target = new Vector3(WorldController.EarButtonTransform.position.x, WorldController.EarButtonTransform.position.y, WorldController.EarButtonTransform.position.z);
			WorldController.HelpingHand.Show(target, true);
			InactivityState = InactivityStates.EarButton;
			InactivityService.RestartTimer();
		}

		/// <summary>
		/// Orders ActiveTiles by TilePosition, renumbers TilePosition 0..n-1 in that order, and
		/// returns the tile texts in the same order. Example: tiles on platforms 3, 0 and 2 are
		/// renumbered 2, 0 and 1. A second call returns the same array.
		/// </summary>
		private string[] GetPossibleTargetsInOrder()
		{

			List<string> correctOrder = new List<string>();

			var myTiles = ActiveTiles.ToArray().OrderBy(tile => tile.TilePosition).ToArray();

			int count = 0;

			foreach(SentenceShowTile tile in myTiles)
			{
				tile.TilePosition = count;
				correctOrder.Add(tile.TileText);
				count++;
			}

			return correctOrder.ToArray();
		}

		/// <summary>
		/// Collects every TileDropTarget Unity has loaded, inactive ones included, and ties each
		/// one to this controller.
		/// </summary>
		private void GetAllDropTargets()
		{
			AllDropTargets = Resources.FindObjectsOfTypeAll<TileDropTarget>();

			foreach(TileDropTarget target in AllDropTargets)
			{
				target.Init("", this);
			}
		}

		/// <summary>
		/// Plays the word-by-word replay and waits for it. It then starts the first-miss path, or
		/// from the second miss the guided build, without waiting. The analytics feedback level is
		/// 1 for the first miss and 2 afterwards.
		/// </summary>
		private IEnumerator<float> HandleWAFeedback()
		{
			_earButtonPressedThisRound = false;

			// OnSubmitButtonClicked has already raised _waCounter, so a value below 2 means this
			// is the first wrong submit.
			FeedbackEvent feedback = new FeedbackEvent(_waCounter < 2 ? "WAF_LETS_TRY_AGAIN" : "WAF_LETS_BUILD_THE_SENTENCE_TOGETHER", _waCounter < 2 ? 1 : 2);
			LearningAnalyticsService.AddAnalyticsEvent(feedback);

			yield return _gameCoroutineService.WaitUntilDone(_gameCoroutineService.Run(PlayWASegmentedAudio()));

			if(_waCounter < 2)
				_gameCoroutineService.Run(PlayWAFeedbackOne());
			else
			{
				// The guided build plays the words itself, so the ear prompt is skipped in this
				// round's later idle checks.
				_earButtonPressedThisRound = true;
				_gameCoroutineService.Run(PlayWAFeedbackTwoStepOne());
			}

			// Tiles still off the stage stop looking at it, undoing the LookToStage trigger the
			// submit set.
			if(ActiveTiles != null)
			{
				foreach(SentenceShowTile tile in ActiveTiles)
				{
					if(tile != null)
					{
						if(tile.CurrentTarget == null)
						{
							tile.LookingAtStage = false;
							tile.SetTrigger("FromLook");
						}
						else if(!tile.CurrentTarget.isStageTarget)
						{
							tile.LookingAtStage = false;
							tile.SetTrigger("FromLook");
						}
					}
				}
			}
		}

		/// <summary>
		/// First-miss feedback. It blocks input and says "almost right" when only the first or last
		/// word is off, or a general line otherwise. It then strips the bench back to its correct
		/// prefix and asks for another listen. It ends by raising WaPromptSlider and re-enabling
		/// the ear button through PointHelpingHandAtEar.
		/// </summary>
		private IEnumerator<float> PlayWAFeedbackOne()
		{
			InactivityService.RestartTimer();
			ToggleTileInput(false);
			WorldController.ToggleEarButton(false);
			WorldController.SliderScript.AllowInputs = false;

			// For a two-word answer there are no inner words to check, so the result is true and
			// "almost right" plays.
			if(IsAllButFirstOrLastCorrect())
			{
				IPromise sound = PlaySound("narr_thats_almost_right");

				while(sound.State != PromiseState.Resolved)
					yield return 0;
			}
			else
			{
				IPromise sound = PlaySound("narr_that_doesnt_sound_right");

				while(sound.State != PromiseState.Resolved)
					yield return 0;
			}

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);

			IPromise tryAgain = PlaySound("narr_try_again");

			while(tryAgain.State != PromiseState.Resolved)
				yield return 0;

			InactivityService.RestartTimer();
			SendAllIncorrectTilesHome();

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);

			IPromise listen = PlaySound("narr_listen_to_the_sentence");

			while(listen.State != PromiseState.Resolved)
				yield return 0;

			WaPromptSlider = true;
			PointHelpingHandAtEar();
		}

		/// <summary>
		/// Slider prompt for the first-miss path. It plays the check-your-answer line, then sweeps
		/// the helping hand from _minX to _maxX at the slider's height over 2 seconds and unlocks
		/// the slider. CancelWAFeedbackOneSlider gives the same end state early.
		/// </summary>
		public IEnumerator<float> PlayWAFeedbackOneSlider()
		{
			IPromise checkAnswer = PlaySound("narr_check_your_answer_sound_out_any_words_you_dont_know");

			while(checkAnswer.State != PromiseState.Resolved)
				yield return 0;

			WorldController.SliderScript.PlaySliderAttract();
			Vector3 sliderStartPos = new Vector3(WorldController.SliderScript._minX, WorldController.SliderScript.transform.position.y, WorldController.SliderScript.transform.position.z);
			Vector3 sliderEndPos = new Vector3(WorldController.SliderScript._maxX, WorldController.SliderScript.transform.position.y, WorldController.SliderScript.transform.position.z);

			WorldController.HelpingHand.Show(false);
			WorldController.HelpingHand.TweenFromTo(sliderStartPos, sliderEndPos, 2, false, true);
			WorldController.SliderScript.AllowInputs = true;
			WaPromptSlider = false;
		}

		/// <summary>
		/// Stops the slider line, hides the hand and unlocks the slider at once, leaving the state
		/// that finishing the prompt would leave.
		/// </summary>
		public void CancelWAFeedbackOneSlider()
		{
			GameAudioService.Stop("narr_check_your_answer_sound_out_any_words_you_dont_know", true);
			WorldController.HelpingHand.Hide();
			WorldController.SliderScript.AllowInputs = true;
			WaPromptSlider = false;
		}

		/// <summary>
		/// Guided build, step one. It blocks input and strips the bench to its correct prefix, then
		/// has each tile still on the bench say its word in slot order before starting step two.
		/// </summary>
		private IEnumerator<float> PlayWAFeedbackTwoStepOne()
		{
			int count = 0;
			ToggleTileInput(false);
			InactivityService.RestartTimer();
			WorldController.ToggleEarButton(false);
			WorldController.SliderScript.AllowInputs = false;

			IPromise oops = PlaySound("narr_oops");

			while(oops.State != PromiseState.Resolved)
				yield return 0;

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);
			SendAllIncorrectTilesHome();
			IPromise buildSentence = PlaySound("narr_lets_build_the_sentence_together");

			while(buildSentence.State != PromiseState.Resolved)
				yield return 0;

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);

			InactivityService.RestartTimer();

			for(int i = 0; i < SpawnLocations.BenchTargets.Length; i++)
			{
				if(SpawnLocations.BenchTargets[i].HasTile)
				{
					count++;
					var answerTile = SpawnLocations.BenchTargets[i].GetTileInUse() as SentenceShowTile;

					IPromise sound = PlaySound("tile_word_" + answerTile.TileText.ToLower());
					answerTile.SetTrigger("Phonemes");

					while(sound.State != PromiseState.Resolved)
						yield return 0;
				}
			}

			InactivityService.RestartTimer();
			yield return _gameCoroutineService.WaitForSeconds(_voDelay);

			_gameCoroutineService.Run(PlayWAFeedbackTwoStepTwo());
		}

		/// <summary>
		/// Guided placing. It finds the first empty bench slot, says the correct word for it, frees
		/// one loose tile with that text and animates the hand from the tile to the slot, then
		/// stops with the DragWord prompt set. With no slot empty it moves on to step three. It is
		/// also started from EarButtonSequence in tutorial round 0.
		/// </summary>
		public IEnumerator<float> PlayWAFeedbackTwoStepTwo()
		{
			// Lets OnChoralSentencePlayed react to the slider's choral playback; it stays on until
			// ResetRound.
			WorldController.ForceCorrectAnswer = true;
			InactivityService.RestartTimer();
			string[] correctSentence = PlayerDataService.CorrectAnswer;

			for(int i = 0; i < SpawnLocations.BenchTargets.Length; i++)
			{
				TileDropTarget target = SpawnLocations.BenchTargets[i];

				if(!target.HasTile)
				{
					IPromise sound = PlaySound("narr_word_" + correctSentence[i].ToLower());

					while(sound.State != PromiseState.Resolved)
						yield return 0;

					yield return _gameCoroutineService.WaitForSeconds(_voDelay);
					WorldController.HelpingHand.Show(false);

					// A loose tile with this word must exist; GetNextTileForWA returns null when
					// none is found, and the next line needs a tile.
					var lastTile = GetNextTileForWA(correctSentence[i]);
					lastTile.InputBlocked = false;
					// The hand starts just above the tile's pivot and ends on the slot.
					var lastTilePos = new Vector3(lastTile.transform.position.x, lastTile.transform.position.y + .0004f, lastTile.transform.position.z);
					WorldController.HelpingHand.TweenFromTo(lastTilePos, target.transform.position, 2f, true, true);

					InactivityState = InactivityStates.DragWord;
					InactivityService.RestartTimer();
					yield break;
				}
			}

			InactivityService.RestartTimer();
			_gameCoroutineService.Run(PlayWAFeedbackTwoStepThree());
		}

		/// <summary>
		/// Step three. It praises the finished sentence and asks the user to read along with the
		/// slider. It then shows the read-aloud icon, sweeps the hand across the slider and unlocks
		/// it, with the Slider prompt set.
		/// </summary>
		private IEnumerator<float> PlayWAFeedbackTwoStepThree()
		{
			ToggleTileInput(false);
			WorldController.ToggleEarButton(false);

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);
			InactivityService.RestartTimer();
			IPromise niceWork = PlaySound("narr_nice_work");

			while(niceWork.State != PromiseState.Resolved)
				yield return 0;

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);
			IPromise checkAnswer = PlaySound("narr_lets_check_our_answer");

			while(checkAnswer.State != PromiseState.Resolved)
				yield return 0;

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);
			IPromise dragSlider = PlaySound("narr_drag_the_slider_and_read_out_loud_with_me");

			while(dragSlider.State != PromiseState.Resolved)
				yield return 0;

			InactivityService.RestartTimer();

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);
			WorldController.SliderScript.PlaySliderAttract();
			ToggleReadOutLoudIcon(true);
			WorldController.HelpingHand.Show(false);
			Vector3 sliderStartPos = new Vector3(WorldController.SliderScript._minX, WorldController.SliderScript.transform.position.y, WorldController.SliderScript.transform.position.z);
			Vector3 sliderEndPos = new Vector3(WorldController.SliderScript._maxX, WorldController.SliderScript.transform.position.y, WorldController.SliderScript.transform.position.z);
			WorldController.HelpingHand.TweenFromTo(sliderStartPos, sliderEndPos, 2, false, true);
			WorldController.SliderScript.AllowInputs = true;

			InactivityState = InactivityStates.Slider;

			InactivityService.RestartTimer();
		}

		/// <summary>
		/// Starts the choral reading only during a guided build and only once per round; other
		/// slider playbacks are ignored here.
		/// </summary>
		private void OnChoralSentencePlayed()
		{
			if(WorldController.ForceCorrectAnswer && !_choralSentencePlayed)
			{
				InactivityService.RestartTimer();
				WorldController.HelpingHand.Hide();
				_choralSentencePlayed = true;
				_gameCoroutineService.Run(PlayChoralSentence());
			}
		}

		/// <summary>
		/// Reads the sentence at normal speed, says "we got it", and then moves to step four.
		/// </summary>
		IEnumerator<float> PlayChoralSentence()
		{
			WorldController.SliderScript.StopSliderAttract(false);
			ToggleReadOutLoudIcon(false);

			IPromise sound = PlaySound("narr_sentence_regular_" + PlayerDataService.SentenceFormat);

			while(sound.State != PromiseState.Resolved)
				yield return 0;

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);

			IPromise gotIt = PlaySound("narr_we_got_it");

			while(gotIt.State != PromiseState.Resolved)
				yield return 0;

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);

			InactivityService.RestartTimer();

			_gameCoroutineService.Run(PlayWAFeedbackTwoStepFour());
		}

		/// <summary>
		/// Final guided step: stops the slider attract, locks the slider, points the hand at the
		/// submit button and enables it, with the Submit prompt set.
		/// </summary>
		private IEnumerator<float> PlayWAFeedbackTwoStepFour()
		{
			WorldController.SliderScript.StopSliderAttract(true);
			WorldController.SliderScript.AllowInputs = false;

			IPromise sound = PlaySound("narr_tap_the_check_mark");

			while(sound.State != PromiseState.Resolved)
				yield return 0;

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);
			WorldController.HelpingHand.Show(new Vector3(WorldController.SubmitButtonTransform.position.x, WorldController.SubmitButtonTransform.position.y, WorldController.SubmitButtonTransform.position.z), true);
			WorldController.ToggleSubmitButton(true, true);
			InactivityState = InactivityStates.Submit;

			InactivityService.RestartTimer();
		}

		/// <summary>
		/// Returns the first active tile whose text matches, ignoring case, and that is not on any
		/// target. With a repeated word, the second copy is found once the first has been placed.
		/// Returns null if no tile qualifies.
		/// </summary>
		private SentenceShowTile GetNextTileForWA(string answer)
		{
			foreach(SentenceShowTile tile in ActiveTiles)
			{
				if(tile.TileText.ToLower() == answer.ToLower() && tile.CurrentTarget == null)
				{
					return tile;
				}
			}

			return null;
		}

		/// <summary>
		/// True when every slot except the first and last holds the expected word, compared as
		/// stored with case kept. Slots 1..n-2 must hold tiles. Example: answer "a cat sat down"
		/// with bench "the cat sat up" gives true.
		/// </summary>
		private bool IsAllButFirstOrLastCorrect()
		{
			string[] correctArray = PlayerDataService.CorrectAnswer;

			for(int i = 1; i < SpawnLocations.BenchTargets.Length - 1; i++)
			{
				var answerTile = SpawnLocations.BenchTargets[i].GetTileInUse() as SentenceShowTile;

				if(correctArray[i] == answerTile.TileText)
				{
					UnityEngine.Debug.Log("Correct text found: " + answerTile.TileText);
				}
				else
					return false;
			}

			return true;
		}

		/// <summary>
		/// Every other tile turns toward the speaking tile; ResetLookAtTiles undoes this.
		/// </summary>
		private void LookAtSpeakingTile(SentenceShowTile tile)
		{
			foreach(SentenceShowTile eachTile in ActiveTiles)
			{
				if(eachTile != tile)
					eachTile.LookAtTarget(tile.gameObject.transform);

			}
		}

		/// <summary>
		/// Restores the face of every active tile.
		/// </summary>
		public void ResetLookAtTiles()
		{
			foreach(SentenceShowTile eachTile in ActiveTiles)
			{
				eachTile.ResetFace();
			}
		}

		/// <summary>
		/// Public entry with the same behavior as LookAtSpeakingTile.
		/// </summary>
		public void AllTilesLookAt(SentenceShowTile tile)
		{
			foreach(SentenceShowTile eachTile in ActiveTiles)
			{
				if(eachTile != tile)
					eachTile.LookAtTarget(tile.gameObject.transform);
			}
		}

		/// <summary>
		/// Turns the bench tiles toward a tile for two seconds, then resets the face of every
		/// active tile.
		/// </summary>
		public IEnumerator<float> HandleLookAtBenchTiles(SentenceShowTile tile)
		{
			TileBenchedLookAt(tile);

			yield return _gameCoroutineService.WaitForSeconds(2f);

			ResetLookAtTiles();
		}

		/// <summary>
		/// Bench tiles other than tile look at it. If tile is on the bench itself and slot 0 holds
		/// a different tile, tile looks at slot 0.
		/// </summary>
		public void TileBenchedLookAt(SentenceShowTile tile)
		{
			foreach(TileDropTarget target in SpawnLocations.BenchTargets)
			{
				if(target.HasTile)
				{
					SentenceShowTile tileToBenched = target.GetTileInUse() as SentenceShowTile;

					if(tileToBenched != tile)
						tileToBenched.LookAtTarget(tile.gameObject.transform);
					else if(tileToBenched == tile)
					{
						if(SpawnLocations.BenchTargets[0].HasTile)
						{
							SentenceShowTile firstTargetTile = SpawnLocations.BenchTargets[0].GetTileInUse() as SentenceShowTile;

							if(firstTargetTile != tile)
								tile.LookAtTarget(SpawnLocations.BenchTargets[0].transform);
						}
					}
				}
			}
		}

		/// <summary>
		/// Wrong-answer replay. Each bench tile says its own word in slot order while the others
		/// look at it. Then the wrong-answer sound plays with an "awww", and every bench tile turns
		/// disappointed. Every bench slot must hold a tile.
		/// </summary>
		private IEnumerator<float> PlayWASegmentedAudio()
		{
			for(int i = 0; i < SpawnLocations.BenchTargets.Length; i++)
			{
				ResetLookAtTiles();

				var answerTile = SpawnLocations.BenchTargets[i].GetTileInUse() as SentenceShowTile;
				LookAtSpeakingTile(answerTile);

				IPromise sound = PlaySound("tile_word_" + answerTile.TileText.ToLower());
				answerTile.SetTrigger("Phonemes");

				while(sound.State != PromiseState.Resolved)
					yield return 0;
			}

			ResetLookAtTiles();

			IPromise waSFX = PlaySound("MSB_WA_Feedback_SFX");

			while(waSFX.State != PromiseState.Resolved)
				yield return 0;

			_gameCoroutineService.WaitForSeconds(_voDelay);
			IPromise emote = PlaySound("blurtchorus_emote_awww");

			foreach(TileDropTarget target in SpawnLocations.BenchTargets)
			{
				var answerTile = target.GetTileInUse() as SentenceShowTile;
				answerTile.SetTrigger("Disappointed");
			}

			while(emote.State != PromiseState.Resolved)
				yield return 0;
		}

		/// <summary>
		/// This and FinishTileMeterReact trigger every bench tile, so each slot must hold one.
		/// </summary>
		private void MeterReactSmile()
		{
			foreach(TileDropTarget target in SpawnLocations.BenchTargets)
			{
				var answerTile = target.GetTileInUse() as SentenceShowTile;
				answerTile.SetTrigger("CelebrateSmile");
			}
		}

		private void FinishTileMeterReact()
		{
			foreach(TileDropTarget target in SpawnLocations.BenchTargets)
			{
				var answerTile = target.GetTileInUse() as SentenceShowTile;
				answerTile.SetTrigger("CelebrateFinish");
			}
		}

		/// <summary>
		/// Blocks input and, at round 0, plays the tutorial or regular intro and waits for it. At
		/// round 0 it also ends the stage-tile intro and shows the slider and tray. Every round
		/// then ends on the curtain button, with the hand on it and the Curtains prompt set.
		/// </summary>
		private IEnumerator<float> PlayRoundSetup()
		{
			ToggleTileInput(false);
			WorldController.ToggleEarButton(false);

			if(!_tutorialRound && PlayerDataService.CurrentRoundIndex == 0)
				yield return _gameCoroutineService.WaitUntilDone(_gameCoroutineService.Run(PlaySubsequentIntro()));
			else if (_tutorialRound && PlayerDataService.CurrentRoundIndex == 0)
				yield return _gameCoroutineService.WaitUntilDone(_gameCoroutineService.Run(PlayTutorialIntro()));

			_gameCoroutineService.WaitForSeconds(1.5f);

			if(PlayerDataService.CurrentRoundIndex == 0)
			{
				GameAudioService.Stop("DSA_OnStageTilesIntro_sfx", false);
				SpawnLocations.StageTileIntroMaster.SetActive(false);

				IPromise sound = PlaySound("narr_to_get_started_open_the_curtains");

				while(sound.State != PromiseState.Resolved)
					yield return 0;

				// Run again after the intro, which also sets this round's sentence picture.
				SetupRounds();

				SpawnLocations.Slider.SetActive(true);
				SpawnLocations.AnswerTray.SetActive(true);
			}

			WorldController.CurtainButtonTransform.gameObject.SetActive(true);

			WorldController.HelpingHand.Show(WorldController.CurtainButtonPosition, true);
			InactivityState = InactivityStates.Curtains;
			InactivityService.RestartTimer();
		}

		/// <summary>
		/// Correct-answer celebration. Each bench tile speaks its segment of the fluent sentence in
		/// slot order. Then all tiles dance, with Passed set only for a first try, and the
		/// clap-o-meter plays before the next round or the level end. Slot i uses clip
		/// "tile_sentence_&lt;format&gt;_&lt;i+1&gt;", so a three-word sentence plays clips 1, 2
		/// and 3.
		/// </summary>
		private IEnumerator<float> PlayCAFluentAudio()
		{
			WorldController.ToggleSubmitButton(false);
			WorldController.SliderScript.ReachedEnd = false;

			for(int i = 0; i < SpawnLocations.BenchTargets.Length; i++)
			{
				ResetLookAtTiles();

				var answerTile = SpawnLocations.BenchTargets[i].GetTileInUse() as SentenceShowTile;

				LookAtSpeakingTile(answerTile);
				answerTile.SetTrigger("Phonemes");

				IPromise sound = PlaySound("tile_sentence_" + PlayerDataService.SentenceFormat + "_" + (i + 1));

				while(sound.State != PromiseState.Resolved)
					yield return 0;
			}

			ResetLookAtTiles();

			PlaySound("sfx_ca_bell");
			WorldController.StageAnimator.SetTrigger("LightT_Celebrate");

			int count = 0;

			foreach(TileDropTarget target in SpawnLocations.BenchTargets)
			{
				SentenceShowTile stageTile = target.GetTileInUse() as SentenceShowTile;


				stageTile.SetInt("PosInt", count);
				Debug.Log("Setting tile position for tile " + stageTile.name + "  " + count);

				if(_waCounter < 1)
					stageTile.SetBool(TileBool.Passed, true);
				else
					stageTile.SetBool(TileBool.Passed, false);

				stageTile.SetTrigger("MeterReact");
				count++;
			}

			IPromise danceSFX = PlaySound("DSA_CA_Tile_Dance_SFX");

			while(danceSFX.State != PromiseState.Resolved)
				yield return 0;

			WorldController.StageAnimator.SetTrigger("LightT_Off");
			yield return _gameCoroutineService.WaitUntilDone(_gameCoroutineService.Run(PlayClapometer()));

			// TryProceedToNextRound returning true means another round can follow, and a new round
			// starts only while the pass count is still short. With no round left, the level is
			// passed or failed by RoundsPassed against RoundsToPass. Example: with RoundsToPass 3,
			// the third first-try win ends the level as passed even if rounds remain.
			if(PlayerDataService.TryProceedToNextRound())
			{
				if(PlayerDataService.RoundsPassed >= PlayerDataService.RoundsToPass)
				{
					_gameCoroutineService.Run(PlayLevelPassed());
				}
				else
					ResetForRound();
			}
			else
			{
				if(PlayerDataService.RoundsPassed >= PlayerDataService.RoundsToPass)
				{
					_gameCoroutineService.Run(PlayLevelPassed());
				}
				else
					_gameCoroutineService.Run(PlayLevelNotPassed());
			}
		}

		/// <summary>
		/// Takes the first SpawnLocator in the scene; if there is none, SpawnLocations is null and
		/// later steps fail.
		/// </summary>
		public void GetSpawnLocations()
		{
			SpawnLocations = GameObject.FindObjectOfType<SpawnLocator>();
		}

		void ToggleAllGreenLights(bool toggle)
		{
			foreach(GameObject obj in GreenLights)
				obj.SetActive(toggle);
		}

		/// <summary>
		/// Lights the first _greenLightCounter lights, so a counter of 2 lights indices 0 and 1. It
		/// then retriggers the meter glow, resetting the trigger first so a queued one does not
		/// fire twice.
		/// </summary>
		void ToggleGreenLightsUpToCounter()
		{
			for(int i = 0; i < _greenLightCounter; i++)
				GreenLights[i].gameObject.SetActive(true);

			WorldController.StageAnimator.ResetTrigger("MeterGlowsOn");
			WorldController.StageAnimator.SetTrigger("MeterGlowsOn");
		}
		/// <summary>
		/// Clap-o-meter scene after a correct answer: the meter comes down, earned lights are
		/// relit, and loose tiles leave their platforms 0.1 seconds apart. Tutorial round 0 then
		/// teaches the meter with one light. Other rounds score by _waCounter: 0 gives needle 5,
		/// three dings and a new light; 1 gives needle 4 and two dings; 2 or more gives needle 3
		/// and one ding.
		/// </summary>
		private IEnumerator<float> PlayClapometer()
		{
			WorldController.StageAnimator.SetTrigger("SpeakerLSpeaker");
			WorldController.StageAnimator.SetTrigger("SpeakerRSpeaker");
			PlaySound("DSA_Speakes_Swivel_SFX");

			WorldController.StageAnimator.SetBool("MeterUp", false);
			PlaySound("DSA_ClapOMeter_Down_SFX");

			SpawnLocations.GameCameraAnimator.ResetTrigger("MeterZoomOut");

			SpawnLocations.GameCameraAnimator.ResetTrigger("MeterZoomIn");
			SpawnLocations.GameCameraAnimator.SetTrigger("MeterZoomIn");

			ToggleGreenLightsUpToCounter();

			if(ActiveTiles != null)
			{
				foreach(SentenceShowTile tile in ActiveTiles)
				{
					if(tile != null)
					{
						// Tiles with no target or a non-stage target leave; tiles on the stage
						// stay for the meter.
						if(tile.CurrentTarget == null)
						{
							tile.SetTrigger("leavePlatform");
							yield return _gameCoroutineService.WaitForSeconds(.1f);
						}
						else if(!tile.CurrentTarget.isStageTarget)
						{
							tile.SetTrigger("leavePlatform");
							yield return _gameCoroutineService.WaitForSeconds(.1f);
						}
					}
				}
			}

			yield return _gameCoroutineService.WaitForSeconds(.5f);
			InactivityService.RestartTimer();

			if(_tutorialRound && PlayerDataService.CurrentRoundIndex == 0)
			{
				foreach(TileDropTarget target in SpawnLocations.BenchTargets)
				{
					var answerTile = target.GetTileInUse() as SentenceShowTile;
					answerTile.SetBool(TileBool.Passed, false);
				}

				PlayAudienceCelebrate(false);
				IPromise applause = PlaySound("DSA_CA_Applause_Loud_SFX");
				WorldController.StageAnimator.SetTrigger("SpeakerLCelebrate");
				WorldController.StageAnimator.SetTrigger("SpeakerRCelebrate");
				PlaySound("DSA_ClapOMeter_Meter_Move_SFX_Down");
				WorldController.StageAnimator.SetTrigger("NeedlePos5");
				// A limit of 4 plays dings 1 to 3 while the needle rises.
				_gameCoroutineService.Run(PlayClapometerDingSFX(4));

				yield return _gameCoroutineService.WaitForSeconds(2.5f);
				// The tutorial lights and counts the first light, though RoundsPassed is not
				// raised for this round.
				GreenLights[0].SetActive(true);
				_greenLightCounter++;
				PlaySound("DSA_ClapOMeter_Meter_GreenLight_SFX");
				MeterReactSmile();
				SpawnLocations.MeterConfetti.SetActive(true);
				yield return _gameCoroutineService.WaitForSeconds(1.5f);
				WorldController.StageAnimator.ResetTrigger("MeterCelebrate");
				WorldController.StageAnimator.SetTrigger("MeterCelebrate");
				InactivityService.RestartTimer();

				while(applause.State != PromiseState.Resolved)
					yield return 0;

				StopAudienceCelebrate();
				WorldController.StageAnimator.SetTrigger("SpeakerLOff");
				WorldController.StageAnimator.SetTrigger("SpeakerROff");
				yield return _gameCoroutineService.WaitForSeconds(_voDelay);

				InactivityService.RestartTimer();

				IPromise greenLight = PlaySound("narr_look_you_turned_on_a_green_light");

				while(greenLight.State != PromiseState.Resolved)
					yield return 0;

				FinishTileMeterReact();
				PlaySound("DSA_RoundNotPassed_sfx");

				yield return _gameCoroutineService.WaitForSeconds( _voDelay);
				InactivityService.RestartTimer();

				IPromise greenLightTurnOn = PlaySound("narr_turn_on_all_the_green_lights");

				while(greenLightTurnOn.State != PromiseState.Resolved)
					yield return 0;

				ToggleAllGreenLights(true);
				WorldController.StageAnimator.SetTrigger("MeterIntro");

				if(LightGroup != SpawnLocations.LightGroup5)
					_gameCoroutineService.Run(PlayDelayedSound(0.4f, "DSA_ClapMeterIntro_sfx"));
				else
					_gameCoroutineService.Run(PlayDelayedSound(0.4f, "DSA_5GreenLights_sfx"));

				while(!WorldController.StageAnimator.GetCurrentAnimatorStateInfo(5).IsTag("Finished"))
				{
					InactivityService.RestartTimer();
					yield return 0;
				}

				IPromise beforeYouHear = PlaySound("narr_before_you_hear_this_sound");

				while(beforeYouHear.State != PromiseState.Resolved)
					yield return 0;

				InactivityService.RestartTimer();

				IPromise gameOver = PlaySound("DSA_Game_Over_Stinger_SFX");
				WorldController.StageAnimator.SetTrigger("SpeakerLCelebrate");
				WorldController.StageAnimator.SetTrigger("SpeakerRCelebrate");

				while(gameOver.State != PromiseState.Resolved)
					yield return 0;

				WorldController.StageAnimator.SetTrigger("SpeakerLOff");
				WorldController.StageAnimator.SetTrigger("SpeakerROff");

				IPromise winTheGame = PlaySound("narr_to_win_the_game");

				while(winTheGame.State != PromiseState.Resolved)
					yield return 0;

				WorldController.StageAnimator.SetBool("MeterUp", true);
				PlaySound("DSA_ClapOMeter_Meter_Move_SFX_Up");
				InactivityService.RestartTimer();
				yield return _gameCoroutineService.WaitForSeconds(.5f);

				WorldController.StageAnimator.SetBool("CurtainsOpen", false);
				WorldController.StageAnimator.SetBool("CurtainsBOpen", false);

				PlaySound("DSA_Curtain_Opens-Closes_SFX");
				yield return _gameCoroutineService.WaitForSeconds(_voDelay);

				IPromise play = PlaySound("narr_lets_play");

				while(play.State != PromiseState.Resolved)
					yield return 0;

				yield return _gameCoroutineService.WaitForSeconds(_voDelay);
				ToggleAllGreenLights(false);
				InactivityService.RestartTimer();
			}
			else
			{

				if(_waCounter < 1)
				{
					IPromise applause = PlaySound("DSA_CA_Applause_Loud_SFX");
					PlayAudienceCelebrate(false);
					WorldController.StageAnimator.SetTrigger("SpeakerLCelebrate");
					WorldController.StageAnimator.SetTrigger("SpeakerRCelebrate");
					PlaySound("DSA_ClapOMeter_Meter_Move_SFX_Down");
					WorldController.StageAnimator.SetTrigger("NeedlePos5");
					_gameCoroutineService.Run(PlayClapometerDingSFX(4));

					yield return _gameCoroutineService.WaitForSeconds(2.5f);

					// Lights the next unlit light; the index equals the number of lights already
					// earned.
					GreenLights[_greenLightCounter].SetActive(true);
					_greenLightCounter++;
					PlaySound("DSA_ClapOMeter_Meter_GreenLight_SFX");
					MeterReactSmile();
					SpawnLocations.MeterConfetti.SetActive(true);

					yield return _gameCoroutineService.WaitForSeconds(1.5f);
					WorldController.StageAnimator.ResetTrigger("MeterCelebrate");
					WorldController.StageAnimator.SetTrigger("MeterCelebrate");

					while(applause.State != PromiseState.Resolved)
						yield return 0;

					WorldController.StageAnimator.SetTrigger("SpeakerLOff");
					WorldController.StageAnimator.SetTrigger("SpeakerROff");
					StopAudienceCelebrate();
					InactivityService.RestartTimer();

					if(exhaustiveListFirstTry.Count == 0)
						exhaustiveListFirstTry = new List<string>(caFirstTry);

					// RoundsPassed already includes this round. Before the last round, with passes
					// still needed, a random praise line plays and the meter goes up. On the last
					// round without the pass count, the meter goes up with no praise. Example:
					// round index 2 of 5 with 2 of 3 passes plays praise and then "keep going".
					if(PlayerDataService.CurrentRoundIndex < PlayerDataService.RoundsCountInLevel - 1 && PlayerDataService.RoundsPassed < PlayerDataService.RoundsToPass)
					{
						string sound = exhaustiveListFirstTry.RandomElement();
						exhaustiveListFirstTry.Remove(sound);
						FinishTileMeterReact();
						PlaySound("DSA_RoundPassed_sfx");

						IPromise youDidIt = PlaySound(sound);

						while(youDidIt.State != PromiseState.Resolved)
							yield return 0;

						yield return _gameCoroutineService.WaitForSeconds(_voDelay);
						WorldController.StageAnimator.SetBool("MeterUp", true);
						PlaySound("DSA_ClapOMeter_Meter_Move_SFX_Up");
						yield return _gameCoroutineService.WaitForSeconds(.3f);
					}
					else if(PlayerDataService.CurrentRoundIndex == PlayerDataService.RoundsCountInLevel - 1 && PlayerDataService.RoundsPassed < PlayerDataService.RoundsToPass)
					{
						FinishTileMeterReact();
						PlaySound("DSA_RoundPassed_sfx");
						WorldController.StageAnimator.SetBool("MeterUp", true);
						PlaySound("DSA_ClapOMeter_Meter_Move_SFX_Up");
					}

					// "Keep going" plays whenever more passes are needed; once RoundsPassed
					// reaches RoundsToPass it is skipped and PlayLevelPassed follows.
					if(PlayerDataService.CurrentRoundIndex <= PlayerDataService.RoundsCountInLevel - 1 && PlayerDataService.RoundsPassed < PlayerDataService.RoundsToPass)
					{
						IPromise keepGoing = PlaySound("narr_keep_going");

						while(keepGoing.State != PromiseState.Resolved)
							yield return 0;

						yield return _gameCoroutineService.WaitForSeconds(.5f);
					}
				}
				else if(_waCounter < 2)
				{
					IPromise applause = PlaySound("DSA_CA_Applause_Medium_SFX");
					PlayAudienceCelebrate(true);
					WorldController.StageAnimator.SetTrigger("SpeakerLCelebrate");
					WorldController.StageAnimator.SetTrigger("SpeakerRCelebrate");
					PlaySound("DSA_ClapOMeter_Meter_Move_SFX_Down");
					WorldController.StageAnimator.SetTrigger("NeedlePos4");
					_gameCoroutineService.Run(PlayClapometerDingSFX(3));

					while(applause.State != PromiseState.Resolved)
						yield return 0;

					StopAudienceCelebrate();
					MeterReactSmile();
					WorldController.StageAnimator.SetTrigger("SpeakerLOff");
					WorldController.StageAnimator.SetTrigger("SpeakerROff");

					yield return _gameCoroutineService.WaitForSeconds(1.5f);
					WorldController.StageAnimator.SetBool("MeterUp", true);
					PlaySound("DSA_ClapOMeter_Meter_Move_SFX_Up");
					FinishTileMeterReact();
					PlaySound("DSA_RoundNotPassed_sfx");

					yield return _gameCoroutineService.WaitForSeconds(.6f);

					InactivityService.RestartTimer();

					IPromise tryAnother = PlaySound("narr_lets_try_another_one");

					while(tryAnother.State != PromiseState.Resolved)
						yield return 0;

					InactivityService.RestartTimer();
				}
				else
				{
					IPromise applause = PlaySound("DSA_CA_Applause_Light_SFX");
					PlayAudienceCelebrate(true);
					WorldController.StageAnimator.SetTrigger("SpeakerLCelebrate");
					WorldController.StageAnimator.SetTrigger("SpeakerRCelebrate");
					PlaySound("DSA_ClapOMeter_Meter_Move_SFX_Down");
					WorldController.StageAnimator.SetTrigger("NeedlePos3");
					_gameCoroutineService.Run(PlayClapometerDingSFX(2));

					while(applause.State != PromiseState.Resolved)
						yield return 0;

					MeterReactSmile();
					StopAudienceCelebrate();
					WorldController.StageAnimator.SetTrigger("SpeakerLOff");
					WorldController.StageAnimator.SetTrigger("SpeakerROff");
					yield return _gameCoroutineService.WaitForSeconds(1.5f);
					WorldController.StageAnimator.SetBool("MeterUp", true);
					FinishTileMeterReact();
					PlaySound("DSA_ClapOMeter_Meter_Move_SFX_Up");
					PlaySound("DSA_RoundNotPassed_sfx");

					yield return _gameCoroutineService.WaitForSeconds(.6f);

					InactivityService.RestartTimer();

					IPromise tryAnother = PlaySound("narr_lets_try_another_one");

					while(tryAnother.State != PromiseState.Resolved)
						yield return 0;

					InactivityService.RestartTimer();
				}
			}
		}

		/// <summary>
		/// Runs as its own coroutine so the caller carries on; it waits the delay and then starts
		/// the sound without waiting for it.
		/// </summary>
		private IEnumerator<float> PlayDelayedSound(float delay, string sound)
		{
			yield return _gameCoroutineService.WaitForSeconds(delay);

			PlaySound(sound);
		}

		/// <summary>
		/// Tutorial round 0 after the curtains open: two instruction lines, then the ear button is
		/// enabled with the hand on it.
		/// </summary>
		private IEnumerator<float> PlayTutorialSequence()
		{
			IPromise practice = PlaySound("narr_lets_practice");

			while(practice.State != PromiseState.Resolved)
				yield return 0;

			_gameCoroutineService.WaitForSeconds(_voDelay);
			IPromise firstLets = PlaySound("narr_first_listen_to_the_sentence");

			while(firstLets.State != PromiseState.Resolved)
				yield return 0;

			PointHelpingHandAtEar();
		}

		/// <summary>
		/// Plays dings 1 through limit-1, each after a 0.45-second wait. A limit of 4 gives Ding_1
		/// to Ding_3 over 1.35 seconds, and a limit of 1 or less plays none.
		/// </summary>
		private IEnumerator<float> PlayClapometerDingSFX(int limit)
		{
			for(int i = 1; i < limit; i++)
			{
				yield return _gameCoroutineService.WaitForSeconds(0.45f);
				PlaySound("DSA_ClapOMeter_Ding_" + i);
			}
		}

		/// <summary>
		/// Unity calls this when the object is destroyed, so disposal also happens on scene
		/// teardown.
		/// </summary>
		private void OnDestroy()
		{
			Dispose();
		}

		/// <summary>
		/// Coroutines are killed first so no running step touches the world after disposal. The
		/// handlers added in PlayRoundIntroSequence are then removed.
		/// </summary>
		public override void Dispose()
		{
			_gameCoroutineService.KillAll();

			base.Dispose();
			WorldController.EarButtonClicked -= OnEarButtonClicked;
			WorldController.SubmitButtonClicked -= OnSubmitButtonClicked;
			WorldController.CurtainButtonClicked -= OnCurtainButtonClicked;
			WorldController.FloorButtonClicked -= OnFloorButtonClicked;
			WorldController.TrayButtonClicked -= OnTrayButtonClicked;
			WorldController.SliderScript.PlayChoralSentence -= OnChoralSentencePlayed;
		}

		/// <summary>
		/// Every tap is logged with whether the button was enabled. Only an enabled button clears
		/// the prompt, stops all audio, hides the hand and replays the sentence.
		/// </summary>
		public void OnEarButtonClicked(object sender, ClickableEventArgs args)
		{

			Debug.Log("Ear button clicked.");
			LearningAnalyticsService.LogTap(new Vector2(Input.mousePosition.x, Input.mousePosition.y), WorldController.EarButtonEnabled, "listen_button");

			if(WorldController.EarButtonEnabled)
			{
				InactivityState = InactivityStates.None;
				InactivityService.RestartTimer();

				WorldController.StopAllAudio();
				WorldController.HelpingHand.Hide();

				_gameCoroutineService.Run(EarButtonSequence());
			}
		}

		/// <summary>
		/// Stops the idle line first, then reacts only while the curtain button is visible. Hiding
		/// the button at once means a second tap just logs. Bench tiles left from the previous
		/// round are destroyed before the curtain opens.
		/// </summary>
		public void OnCurtainButtonClicked(object sender, ClickableEventArgs args)
		{
			InterruptInactivityVO();

			Debug.Log("Curtain button clicked.");
			LearningAnalyticsService.LogTap(new Vector2(Input.mousePosition.x, Input.mousePosition.y), true, "curtains");

			if(WorldController.CurtainButtonTransform.gameObject.activeSelf)
			{
				WorldController.CurtainButtonTransform.gameObject.SetActive(false);
				InactivityState = InactivityStates.None;
				InactivityService.RestartTimer();

				DestroyStageTile();
				WorldController.HelpingHand.Hide();
				Debug.Log("Bench Targets Length is " + PlayerDataService.CorrectAnswer.Length);

				if(PlayerDataService.CorrectAnswer.Length < 6)
					WorldController.StageAnimator.SetBool("CurtainsOpen", true);
				else
					WorldController.StageAnimator.SetBool("CurtainsBOpen", true);

				PlaySound("DSA_Curtain_Opens-Closes_SFX");

				_gameCoroutineService.Run(CurtainSequence());
			}
		}

		public void OnFloorButtonClicked(object sender, ClickableEventArgs args)
		{
			LearningAnalyticsService.LogTap(new Vector2(Input.mousePosition.x, Input.mousePosition.y), false, "floor");
		}

		public void OnTrayButtonClicked(object sender, ClickableEventArgs args)
		{
			LearningAnalyticsService.LogTap(new Vector2(Input.mousePosition.x, Input.mousePosition.y), false, "answer_tray");
		}

		/// <summary>
		/// Destroys the tiles sitting on bench slots; BenchTargets is null before the first
		/// SetupTiles.
		/// </summary>
		private void DestroyStageTile()
		{
			if(SpawnLocations.BenchTargets == null)
				return;

			foreach(TileDropTarget target in SpawnLocations.BenchTargets)
			{
				if(target.HasTile)
				{
					var answerTile = target.GetTileInUse() as SentenceShowTile;
					answerTile.Destroy();
				}
			}
		}

		/// <summary>
		/// Spawns the tiles and logs a round-start event with a new GUID, the split sentence and
		/// the tile texts in platform order, then records the start time. After 2 seconds it
		/// swivels the speakers and points to the ear button, or in tutorial round 0 runs the
		/// tutorial lines instead.
		/// </summary>
		private IEnumerator<float> CurtainSequence()
		{
			SetupTiles();

			RoundStartEvent roundEvent = new RoundStartEvent((_tutorialRound && PlayerDataService.CurrentRoundIndex == 0 ? "tutorial_round" : "gameplay_round"), System.Guid.NewGuid().ToString(), PlayerDataService.CurrentRoundIndex);
			roundEvent.SetTargetValue(PlayerDataService.SplitSentenceWithPunctuation());
			roundEvent.SetPossibleChoices(GetPossibleTargetsInOrder());

			_roundDuration = Time.time;

			LearningAnalyticsService.AddAnalyticsEvent(roundEvent);

			yield return _gameCoroutineService.WaitForSeconds(2f);

			WorldController.StageAnimator.SetTrigger("SpeakerLButton");
			WorldController.StageAnimator.SetTrigger("SpeakerRReset");
			PlaySound("DSA_Speakes_Swivel_SFX");


			if(_tutorialRound && PlayerDataService.CurrentRoundIndex == 0)
			{
				_gameCoroutineService.Run(PlayTutorialSequence());
			}
			else
				PointHelpingHandAtEar();
		}

		/// <summary>
		/// An enabled submit locks all input, stops audio, turns loose tiles toward the stage and
		/// logs the attempt before grading. A correct answer counts toward RoundsPassed only on a
		/// first try outside tutorial round 0; the round's attempts then move into
		/// EndActivityPayload and PlayCAFluentAudio starts. A wrong answer raises _waCounter and
		/// starts HandleWAFeedback.
		/// </summary>
		public void OnSubmitButtonClicked(object sender, ClickableEventArgs args)
		{
			Debug.Log("Submit button clicked.");
			LearningAnalyticsService.LogTap(new Vector2(Input.mousePosition.x, Input.mousePosition.y), WorldController.SubmitButtonEnabled, "done_button");

			if(WorldController.SubmitButtonEnabled)
			{
				WaPromptSlider = false;

				WorldController.SliderScript.StopSliderAttract(true);
				ToggleReadOutLoudIcon(false);
				WorldController.SliderScript.AllowInputs = false;
				WorldController.ToggleEarButton(false);
				WorldController.ToggleSubmitButton(false);
				ToggleTileInput(false);
				WorldController.StopAllAudio();

				WorldController.HelpingHand.Hide();
				InactivityState = InactivityStates.None;
				InactivityService.RestartTimer();

				if(ActiveTiles != null)
				{
					foreach(SentenceShowTile tile in ActiveTiles)
					{
						if(tile != null)
						{
							if(tile.CurrentTarget == null)
							{
								tile.LookingAtStage = true;
								tile.SetTrigger("LookToStage");
							}
							else if(!tile.CurrentTarget.isStageTarget)
							{
								tile.LookingAtStage = true;
								tile.SetTrigger("LookToStage");
							}
						}
					}
				}

				// The round's first submit is logged as FirstAttempt and later ones as Attempt;
				// CheckAnswer runs here and again below on the same bench.
				SubmitEvent submitEvent = new SubmitEvent(CheckAnswer(), _waCounter > 0 ? SubmitEvent.EventType.Attempt : SubmitEvent.EventType.FirstAttempt, GetCurrentAnswer(), PlayerDataService.SplitSentenceWithPunctuation());

				LearningAnalyticsService.AddAnalyticsEvent(submitEvent);

				SentenceShowAttemptDataPayload attemptData = new SentenceShowAttemptDataPayload()
				{
					SelectedAnswer = GetCurrentAnswer()
				};

				RoundAttempts.Add(attemptData);

				if(CheckAnswer())
				{
					Debug.Log("Answer correct.");

					if(_waCounter < 1)
					{

						if(!_tutorialRound)
						{
							PlayerDataService.RoundsPassed++;
						}
						else
						{
							if(_tutorialRound && PlayerDataService.CurrentRoundIndex != 0)
							{
								PlayerDataService.RoundsPassed++;
							}
						}
					}

					SentenceShowEndActivityDataPayload endData = new SentenceShowEndActivityDataPayload()
					{
						Attempts = new List<SentenceShowAttemptDataPayload>(RoundAttempts)
					};

					EndActivityPayload.Add(endData);

					// Cleared only after the copy above, so the payload keeps its own list of
					// attempts.
					RoundAttempts.Clear();

					// The second argument is 1 for a first-try round and 0 otherwise. Attempts are
					// _waCounter + 1, so two misses give 3.
					RoundEndEvent roundEndEvent = new RoundEndEvent((long)(Time.time - _roundDuration) * 1000, (_waCounter > 0 ? 0 : 1), (_tutorialRound && PlayerDataService.CurrentRoundIndex == 0 ? "tutorial_round" : "gameplay_round"), System.Guid.NewGuid().ToString(), PlayerDataService.CurrentRoundIndex);
					roundEndEvent.SetUsedScaffolding((_waCounter > 0));
					roundEndEvent.SetAttempts(_waCounter + 1);

					LearningAnalyticsService.AddAnalyticsEvent(roundEndEvent);

					_gameCoroutineService.Run(PlayCAFluentAudio());
				}
				else
				{
					Debug.Log("Answer wrong.");

					_waCounter++;
					_gameCoroutineService.Run(HandleWAFeedback());
				}
			}
		}

		/// <summary>
		/// Activates the icon when turning it on. Both triggers are cleared so a stale one cannot
		/// fire later, and then only the requested one is set. Turning the icon off leaves the
		/// object active.
		/// </summary>
		public void ToggleReadOutLoudIcon(bool toggle)
		{
			if(toggle && !SpawnLocations.ReadOutLoudIcon.gameObject.activeSelf)
				SpawnLocations.ReadOutLoudIcon.gameObject.SetActive(true);

			SpawnLocations.ReadOutLoudIcon.ResetTrigger("On");
			SpawnLocations.ReadOutLoudIcon.ResetTrigger("Off");
			SpawnLocations.ReadOutLoudIcon.SetTrigger(toggle ? "On" : "Off");
		}

		/// <summary>
		/// True only if every bench slot holds the expected word, ignoring case; it stops at the
		/// first mismatch. Every slot must hold a tile.
		/// </summary>
		private bool CheckAnswer()
		{
			string[] correctArray = PlayerDataService.CorrectAnswer;

			for(int i = 0; i < SpawnLocations.BenchTargets.Length; i++)
			{
				var answerTile = SpawnLocations.BenchTargets[i].GetTileInUse() as SentenceShowTile;

				if(correctArray[i].ToLower() == answerTile.TileText.ToLower())
				{
					UnityEngine.Debug.Log("Correct text found: " + answerTile.TileText);
				}
				else
					return false;
			}

			return true;
		}

		/// <summary>
		/// Texts of the tiles on the bench slots in slot order, skipping empty slots, so the result
		/// can be shorter than the answer.
		/// </summary>
		public string[] GetCurrentAnswer()
		{
			List<string> maySelectedAnswer = new List<string>();

			for(int i = 0; i < SpawnLocations.BenchTargets.Length; i++)
			{
				SentenceShowTile answerTile = SpawnLocations.BenchTargets[i].GetTileInUse() as SentenceShowTile;
				
				if(answerTile != null)
					maySelectedAnswer.Add(answerTile.TileText);
			}

			return maySelectedAnswer.ToArray();
		}

		/// <summary>
		/// Upper-cases the first character and keeps the rest as it is; "the" becomes "The".
		/// </summary>
		private string CheckCapitalizedText(string text)
		{
			char[] chars = text.ToCharArray();

			string firstChar = chars[0].ToString();
			string capitalizedChar = firstChar.ToUpper();
			string remainingChar = text.Substring(1);

			string newString = capitalizedChar + remainingChar;

			return newString;
		}

		/// <summary>
		/// Plays the sentence, then adds a one-time drag instruction outside the tutorial. In
		/// tutorial round 0 it goes on into the guided build instead of freeing input. In other
		/// cases it unlocks the tiles, the slider and the ear button.
		/// </summary>
		private IEnumerator<float> EarButtonSequence()
		{
			WorldController.SliderScript.AllowInputs = false;
			WorldController.ToggleEarButton(false);
			ToggleTileInput(false);
			_earButtonPressedThisRound = true;

			// The first try uses the regular clip; after a wrong submit, _waCounter 1 or more
			// selects the slow clip for the same SentenceFormat.
			string type = _waCounter > 0 ? "narr_sentence_slow_" : "narr_sentence_regular_";

			IPromise sentence = PlaySound(type + PlayerDataService.SentenceFormat);

			while(sentence.State != PromiseState.Resolved)
				yield return 0;

			InactivityService.RestartTimer();
			yield return _gameCoroutineService.WaitForSeconds(.5f);

			if(!_earButtonPressed && !_tutorialRound)
			{
				_earButtonPressed = true;

				IPromise dragWords = PlaySound("narr_drag_the_words_to_the_stage_in_order_to_build_the_sentence");

				while(dragWords.State != PromiseState.Resolved)
					yield return 0;
			}

			if(_tutorialRound && PlayerDataService.CurrentRoundIndex == 0)
			{
				IPromise dragWords = PlaySound("narr_now_drag_the_words_in_order_to_build_it");

				while(dragWords.State != PromiseState.Resolved)
					yield return 0;

				yield return _gameCoroutineService.WaitForSeconds(_voDelay);

				_gameCoroutineService.Run(PlayWAFeedbackTwoStepTwo());

				yield break;
			}

			InactivityService.RestartTimer();
			ToggleTileInput(true);
			WorldController.SliderScript.AllowInputs = true;
			WorldController.ToggleEarButton(true);
		}

		/// <summary>
		/// Level won: blocks input and plays the win sound with confetti and celebration, then the
		/// narration. It pauses the idle timer and starts the passed outro.
		/// </summary>
		private IEnumerator<float> PlayLevelPassed()
		{
			InactivityService.RestartTimer();

			WorldController.ToggleEarButton(false);
			WorldController.ToggleSubmitButton(false);
			WorldController.SliderScript.AllowInputs = false;
			ToggleTileInput(false);

			IPromise gameWon = PlaySound("DSA_Game_Won_SFX");
			WorldController.StageAnimator.SetTrigger("SpeakerLCelebrate");
			WorldController.StageAnimator.SetTrigger("SpeakerRCelebrate");
			WorldController.StageAnimator.SetTrigger("LightT_Celebrate");
			SpawnLocations.Confetti.SetActive(true);
			PlayAudienceCelebrate(false);

			while(gameWon.State != PromiseState.Resolved)
				yield return 0;

			StopAudienceCelebrate();
			WorldController.StageAnimator.SetTrigger("SpeakerLOff");
			WorldController.StageAnimator.SetTrigger("SpeakerROff");

			FinishTileMeterReact();
			
			PlaySound("DSA_RoundPassed_sfx");

			IPromise youDidIt = PlaySound("narr_you_did_it");

			while(youDidIt.State != PromiseState.Resolved)
				yield return 0;

			WorldController.StageAnimator.SetBool("MeterUp", true);
			PlaySound("DSA_ClapOMeter_Meter_Move_SFX_Up");

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);
			InactivityService.RestartTimer();

			IPromise turnedOnAll = PlaySound("narr_you_won_the_game");

			while(turnedOnAll.State != PromiseState.Resolved)
				yield return 0;

			InactivityService.RestartTimer();
			_gameCoroutineService.WaitForSeconds(_voDelay);
			PlaySound("narr_youre_a_sentence_superstar");

			InactivityService.PauseTimer(true);
			yield return _gameCoroutineService.WaitForSeconds(.8f);
			_gameCoroutineService.Run(PlayOutro(true));
		}

		/// <summary>
		/// Clears the sentence picture, shows the outro image holder and reopens the curtain
		/// variant that fits the answer length.
		/// </summary>
		void SwapImageAndOpenCurtain()
		{
			SpawnLocations.ImgRenderer.sprite = null;
			SpawnLocations.SentenceShowImgHolderForOutro.SetActive(true);

			if (PlayerDataService.CorrectAnswer.Length < 6)
				WorldController.StageAnimator.SetBool("CurtainsOpen", true);
			else
				WorldController.StageAnimator.SetBool("CurtainsBOpen", true);

			PlaySound("DSA_Curtain_Opens-Closes_SFX");
		}

		/// <summary>
		/// Level lost: input is locked, the idle timer paused and the curtains close before a
		/// game-over sting. Narration follows, timed with the tiles turning shocked, disappointed
		/// and then smiling, each reaction running as its own coroutine. It ends with applause and
		/// the failed outro.
		/// </summary>
		private IEnumerator<float> PlayLevelNotPassed()
		{
			InactivityService.RestartTimer();
			InactivityService.PauseTimer(true);

			WorldController.ToggleEarButton(false);
			WorldController.ToggleSubmitButton(false);
			WorldController.SliderScript.AllowInputs = false;
			ToggleTileInput(false);

			//Curtains go down
			WorldController.StageAnimator.SetBool("CurtainsOpen", false);
			WorldController.StageAnimator.SetBool("CurtainsBOpen", false);
			PlaySound("DSA_Curtain_Opens-Closes_SFX");

			yield return _gameCoroutineService.WaitForSeconds(1.1f);

			//Play Game Over Audio
			IPromise gameOver = PlaySound("DSA_Game_Over_Stinger_SFX");
			WorldController.StageAnimator.SetTrigger("SpeakerLCelebrate");
			WorldController.StageAnimator.SetTrigger("SpeakerRCelebrate");

			while(gameOver.State != PromiseState.Resolved)
				yield return 0;

			WorldController.StageAnimator.SetTrigger("SpeakerLOff");

			WorldController.StageAnimator.SetTrigger("SpeakerROff");
			StopAudienceCelebrate();

			// Every bench slot must hold a tile for these triggers.
			for(int i = 0; i < SpawnLocations.BenchTargets.Length; i++)
			{
				var answerTile = SpawnLocations.BenchTargets[i].GetTileInUse() as SentenceShowTile;
				answerTile.SetTrigger("Reset");
			}

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);

			var uhOh = PlaySound("narr_uh_oh");

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);

			SwapImageAndOpenCurtain();

			while(uhOh.State != PromiseState.Resolved)
				yield return 0;

			InactivityService.RestartTimer();
			yield return _gameCoroutineService.WaitForSeconds(0.9f);
			var timesUp = PlaySound("narr_times_up");
			yield return _gameCoroutineService.WaitForSeconds(0.35f);
			PlaySound("blurtchorus_emote_gasp");

			foreach(TileDropTarget target in SpawnLocations.BenchTargets)
			{
				var answerTile = target.GetTileInUse() as SentenceShowTile;
				_gameCoroutineService.Run(answerTile.PlayDelayedShocked());
			}

			while(timesUp.State != PromiseState.Resolved)
				yield return 0;

			yield return _gameCoroutineService.WaitForSeconds(_voDelay);

			InactivityService.RestartTimer();
			var youDidntWin = PlaySound("narr_you_didnt_win_the_game_this_time");

			yield return _gameCoroutineService.WaitForSeconds(1.65f);

			foreach(TileDropTarget target in SpawnLocations.BenchTargets)
			{
				var answerTile = target.GetTileInUse() as SentenceShowTile;
				_gameCoroutineService.Run(answerTile.PlayDelayedDisappoint());
			}

			yield return _gameCoroutineService.WaitForSeconds(.1f);
			
			PlaySound("blurtchorus_emote_awww");

			while(youDidntWin.State != PromiseState.Resolved)
				yield return 0;

			yield return _gameCoroutineService.WaitForSeconds(0.8f);

			IPromise thatsOk = PlaySound("narr_but_thats_okay");

			yield return _gameCoroutineService.WaitForSeconds(0.3f);

			foreach(TileDropTarget target in SpawnLocations.BenchTargets)
			{
				var answerTile = target.GetTileInUse() as SentenceShowTile;
				answerTile.SetTrigger("Smile");
			}

			while(thatsOk.State != PromiseState.Resolved)
				yield return 0;

			PlaySound("narr_keep_practicing_you’ll_get_better");

			yield return _gameCoroutineService.WaitForSeconds(1.1f);

			PlayAudienceCelebrate(true);
			PlaySound("DSA_CA_Applause_Medium_SFX");

			_gameCoroutineService.Run(PlayOutro(false));
			InactivityService.PauseTimer(true);
		}

		/// <summary>
		/// By default each audience tile plays the large celebration with a random variant from 0
		/// to 4. useSmallCelebrate takes precedence over finishCelebrate when both are true.
		/// </summary>
		void PlayAudienceCelebrate(bool useSmallCelebrate, bool finishCelebrate=false)
		{
			foreach(AudienceTile aud in WorldController.AudienceTiles)
			{
				if(useSmallCelebrate)
				{
					aud.Animator.ResetTrigger("CelebrateSmOff");
					aud.Animator.SetInteger("RandomSmInt", Random.Range(0, 5));
					aud.Animator.SetTrigger("CelebrateSm");
				}else if(finishCelebrate)
				{
					aud.Animator.SetTrigger("CelebrateFinish");
				}else 
				{
					aud.Animator.ResetTrigger("CelebrateOff");
					aud.Animator.SetInteger("RandomInt", Random.Range(0, 5));
					aud.Animator.SetTrigger("Celebrate");
				}
			}
		}

		/// <summary>
		/// Both off triggers are set because either celebration size may be playing.
		/// </summary>
		void StopAudienceCelebrate()
		{
			foreach(AudienceTile aud in WorldController.AudienceTiles)
			{
				aud.Animator.SetTrigger("CelebrateSmOff");
				aud.Animator.SetTrigger("CelebrateOff");
			}
		}

		/// <summary>
		/// Destroys the tiles not placed on any target before the outro starts.
		/// </summary>
		private void DestroyNonActiveTiles()
		{
			foreach(SentenceShowTile tile in ActiveTiles)
			{
				if(tile.CurrentTarget == null)
					tile.Destroy();
			}
		}

		/// <summary>
		/// A passed level plays the audience and camera outro and gives each stage tile a numbered
		/// celebration. It then waits in turn for the MainOutroAnimator tags CloseCurtains,
		/// LightSwap and Finished before GameEnd. A failed level plays a short camera outro and
		/// closes the curtains over 3 seconds, then calls GameEnd.
		/// </summary>
		private IEnumerator<float> PlayOutro(bool levelPassed)
		{
			DestroyNonActiveTiles();

			if(levelPassed)
			{
				SpawnLocations.GameCameraAnimator.SetTrigger("MeterZoomOut");
				WorldController.StageAnimator.SetBool("MeterUp", true);

				SpawnLocations.AudienceAnimator.SetTrigger("OutroHold");
				SpawnLocations.AudienceAnimator.SetTrigger("OutroPlay");

				PlaySound("DSA_Stage_Audience_Celebrate_SFX");
				SpawnLocations.MainOutroAnimator.SetTrigger("OutroPlay");
				SpawnLocations.GameCameraAnimator.SetTrigger("Outro");

				if(levelPassed)
					SpawnLocations.GameCameraAnimator.SetTrigger("OutroPlay");
				else
					SpawnLocations.GameCameraAnimator.SetTrigger("OutroBPlay");

				foreach(Animator anim in SpawnLocations.IntroAnimators)
				{
					anim.SetTrigger("OutroPlay");
				}

				foreach(AudienceTile aud in WorldController.AudienceTiles)
				{
					aud.Animator.SetInteger("FaceIdleInt", Random.Range(0,4));
					aud.Animator.SetTrigger("FaceIdle");
				}

				SpawnLocations.SpecialAudienceOutroTiles[0].SetInteger("OutroInt", 3);
				SpawnLocations.SpecialAudienceOutroTiles[0].SetTrigger("Outro");

				SpawnLocations.SpecialAudienceOutroTiles[1].SetInteger("OutroInt", 12);
				SpawnLocations.SpecialAudienceOutroTiles[1].SetTrigger("Outro");

				int counter = 0;
				
				yield return _gameCoroutineService.WaitForSeconds(1.2f);

				foreach(TileDropTarget target in SpawnLocations.BenchTargets)
				{
					SentenceShowTile stageTile = target.GetTileInUse() as SentenceShowTile;

					if(stageTile != null)
					{
						// The counter advances only for filled slots, so sound numbers run 01, 02
						// and so on without gaps.
						PlaySound(string.Format("DSA_Tile_Outro_Celebrate_v0{0}_SFX", counter+1));
						stageTile.SetInt("OutroInt", counter);
						stageTile.SetTrigger("Outro");
						counter++;
					}
				}


				// Each of these loops waits one frame at a time until its tag plays; if a tag
				// never plays, the outro keeps waiting.
				while(!SpawnLocations.MainOutroAnimator.GetCurrentAnimatorStateInfo(0).IsTag("CloseCurtains"))
					yield return 0;

				WorldController.StageAnimator.SetBool("CurtainsOpen", false);
				WorldController.StageAnimator.SetBool("CurtainsBOpen", false);

				while(!SpawnLocations.MainOutroAnimator.GetCurrentAnimatorStateInfo(0).IsTag("LightSwap"))
					yield return 0;

				if(levelPassed)
				{
					SpawnLocations.AudienceAnimator.SetTrigger("OutroCloseup");
					SpawnLocations.AudienceConfetti.SetActive(true);
					SpawnLocations.TileLight.SetActive(true);
					SpawnLocations.HubRoomLight.SetActive(false);
				}

				while(!SpawnLocations.MainOutroAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Finished"))
					yield return 0;

				yield return 0;
				GameEnd(true);
			}
			else
			{
				SpawnLocations.GameCameraAnimator.SetTrigger("Outro");
				SpawnLocations.GameCameraAnimator.SetTrigger("OutroBPlay");
				yield return _gameCoroutineService.WaitForSeconds(1);
				WorldController.StageAnimator.SetBool("CurtainsOpen", false);
				WorldController.StageAnimator.SetBool("CurtainsBOpen", false);
				PlaySound("DSA_Curtain_Opens-Closes_SFX");
				yield return _gameCoroutineService.WaitForSeconds(2f);

				GameEnd(true);
			}
		}

		/// <summary>
		/// Prompt choices for PlayInactivity. Each value maps to one voice line and analytics
		/// label, and None plays nothing.
		/// </summary>
		private enum InactivityStates
		{
			Curtains,
			EarButton,
			EarButtonWithHand,
			Slider,
			Submit,
			DragWord,
			DragTilesAlternatePrompt1,
			DragTilesAlternatePrompt2,
			SubmitAlternatePrompt1,
			SubmitAlternatePrompt2,
			None
		}
	}
}
