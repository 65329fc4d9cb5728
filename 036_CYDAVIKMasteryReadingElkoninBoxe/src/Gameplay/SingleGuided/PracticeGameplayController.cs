/*
 * Runs the guided practice mode of the sound-matching game, in which a child feeds a bone to the
 * dog, finds the sound at one target position of a word and drags its blurt into the matching goal
 * box. Promise sequences move each round through intro, question, drag, submit, and correct or
 * wrong feedback, while the drag handlers change shared state as the child interacts. The current
 * GameplayPhase records what the child should be doing; the inactivity prompt, pause and resume
 * all read it. A tutorial strategy picked per word generates the blurts and supplies the outro,
 * perfect-answer and submit-prompt sequences. Analytics events are logged at round start, round
 * end, each drag, each tap and each submit.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards; 
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Dogs;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.TutorialStrategies;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GoalBoxes;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.PlayerData;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions;
using CYDAVIK.Mastery.Reading.Ui.Clickables; 
using CYDAVIK.Mastery.Reading.Ui.Draggables; 
using CYDAVIK.Mastery.Reading.Utilities;
using static CYDAVIK.Mastery.Reading.Utilities.PromiseUtilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using UnityEngine; 

namespace  CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SingleGuided {
	internal class PracticeGameplayController : GameplayController <SingleGuidedGameplaySettings>{
		/// <summary>
		/// The step the child is expected to do next. OnInactiveThresholdReached chooses its prompt
		/// from it, and OnResume restarts the inactivity timer only when it is not None.
		/// </summary>
		private enum GameplayPhase {
			None,
			DragBone,
			TapBlurts,
			DragBlurt,
			Submit
		}
		
		/// <summary>
		/// Resolves a tutorial strategy for each word in ResetForRound.
		/// </summary>
		[Inject] private ITutorialStrategyResolver _tutorialStrategyResolver;

		private GameplayPhase _currentPracticePhase = GameplayPhase.None;
		/// <summary>
		/// Gates PlayIntroHelpingHandSequence: while true, the hand shows a bone moving to the
		/// dog's mouth; when false, the hand is hidden.
		/// </summary>
		private bool _isIntroHelpingHandShowing;
		/// <summary>
		/// Gates PlayBlurtHelpingHandSequence in the same way for the blurt-to-goal demonstration.
		/// </summary>
		private bool _isBlurtHelpingHandShowing;
		
		/// <summary>
		/// The bone the intro helping hand demonstrates with. It starts as the top idle bone and is
		/// replaced by whichever bone the child last touched.
		/// </summary>
		private IBoneController _roundIntroRandomBone;
		/// <summary>
		/// The instruction VO key for feeding the dog. It is stopped when a bone is picked up and
		/// replayed by the bone inactivity prompt.
		/// </summary>
		private string _currentRoundFeedDogVoKey;
		/// <summary>
		/// The goal box index the child must fill this round, taken from
		/// PlayerDataService.Position. It also indexes every per-position VO key array.
		/// </summary>
		private int _currentTargetGoalIndex;
		/// <summary>
		/// The same index wrapped in a one-element array for the goal VFX calls.
		/// </summary>
		private int[] _currentTargetGoalIndexAsArray;
		/// <summary>
		/// Kept so ClearInactivityVO can request cancellation of a running inactivity prompt.
		/// </summary>
		private IPromise _submitButtonInactivitySequence;
		/// <summary>
		/// Kept so a submit prompt still waiting can be cancelled when the child acts again.
		/// </summary>
		private IPromise _submitPrompt;
		/// <summary>
		/// Kept so that feeding a bone early cancels the rest of the round intro.
		/// </summary>
		private IPromise _roundIntroSequenceCompleted;
		private ISingleGuidedTutorialStrategy _tutorialStrategy;
		/// <summary>
		/// Non-null only while a tutorial tap step is waiting. The blurt Begin handler resolves it
		/// once the tapped blurt's phoneme has played.
		/// </summary>
		private IPromise _tutorialBlurtClickPromise;
		/// <summary>
		/// Set when a drag starts while the helping hand is visible, so the guidance continues
		/// during that drag. It is cleared on a successful drop.
		/// </summary>
		private bool _guidedDrag;
		/// <summary>
		/// The blurt picked out of a goal box on the latest Down. It is null if that blurt was not
		/// in a goal. On End, removal analytics are logged only for this blurt.
		/// </summary>
		private IBlurtController _removedBlurt;
		/// <summary>
		/// True between Down and End. Up logs a tap only while it is false.
		/// </summary>
		private bool _isDragEvent;
		private DateTime _dragStartTime;
		private Vector2 _dragStartPosition;
		/// <summary>
		/// Held from ResetForRound until PlayRoundOutroSequence, so the round end event can reuse
		/// its unit name, id and sequence index.
		/// </summary>
		RoundStartEvent _roundStartEvent;
		private DateTime _roundStartTime;

		/// <summary>
		/// Each level resolves fresh validity and score services from the container, resets the
		/// score and turns idle interactions off. It resolves at once.
		/// </summary>
		protected override IPromise ResetForLevel() {
			base.ResetForLevel();
			SetIdleInteractionsAllowed(false);

			ValidityStrategy = Container.Resolve<IValidityStrategy>();
			ScoreService = Container.Resolve<IScoreService>();
			ScoreService.ResetForLevel();
			
			return Promise.Resolved();
		}

		/// <summary>
		/// Must run after ValidityStrategy.SetAnswer in ResetForRound. It also makes the validity
		/// strategy scaffold the same index the child is asked about.
		/// </summary>
		private void SetupGoalIndex() {
			_currentTargetGoalIndex = PlayerDataService.Position;
			_currentTargetGoalIndexAsArray = new int[] { _currentTargetGoalIndex };
			
			ValidityStrategy.ForceScaffoldingIndex = _currentTargetGoalIndex;
		}

		#region Level Sequences
		
		/// <summary>
		/// Resets the level, shows the main area and music, walks the dog in while one bone per
		/// round is generated, then disables the submit button and all bones. The bones stay
		/// disabled until the round intro enables them.
		/// </summary>
		protected override IPromise PlayLevelIntroSequence() {
			return Sequence(
				ResetForLevel,
				() => {
					LoadingScreenService.ShowScreen(false);
					GameAudioService.Play(Settings.SFXKeys.MusicLoop);
					
					WorldController.ShowMainArea();
					return Promise.Resolved();
				},
				() => All(
					WorldController.WalkDogToRestPosition(),
					WorldController.GenerateBones(PlayerDataService.RoundsCountInLevel)
				),
				() => {
					WorldController.SetSubmitButtonEnabled(false, immediateChange: true);
					WorldController.SetAllBonesDraggableEnabled(false);
					return Promise.Resolved();
				}
			);
		}

		/// <summary>
		/// Both outcomes disable idle interactions, play a fixed chain of VO lines and end the game
		/// five seconds later. The failure branch also voices the level score.
		/// </summary>
		protected override IPromise PlayLevelOutroSequence(bool isSuccess) {
			SetIdleInteractionsAllowed(false);

			// A successful level shows the celebration area first and then plays the four
			// congratulation lines in turn.
			if(isSuccess) {
				return Sequence(
					() => {
						WorldController.PopulateCelebrationSequence();
						WorldController.ShowLevelEndArea();
						return GameAudioService.Play(Settings.LevelOutroVoKeys.YouDidIt);
					},
					() => GameAudioService.Play(Settings.LevelOutroVoKeys.FilledAllCards),
					() => GameAudioService.Play(Settings.LevelOutroVoKeys.WonGame),
					() => GameAudioService.Play(Settings.LevelOutroVoKeys.WayToGo),
					EndGameAfterFiveSeconds
				);
			}
			return Sequence(
				() => GameAudioService.Play(Settings.LevelOutroVoKeys.OutOfBones),
				() => GameAudioService.Play(Settings.LevelOutroVoKeys.HowYouDid),
				() => {
					WorldController.ShowLevelEndArea();
					// The level score is formatted into the VO key, so a score of 3 selects the
					// line for three earned cards.
					return GameAudioService.Play(string.Format(Settings.LevelOutroVoKeys.EarnedCountCardsFormat, ScoreService.LevelScore));
				},
				() => GameAudioService.Play(Settings.LevelOutroVoKeys.GoodTry),
				() => GameAudioService.Play(Settings.LevelOutroVoKeys.KeepPracticing),
				EndGameAfterFiveSeconds
			);
		}

		#endregion

		#region Round Intro
		
		/// <summary>
		/// The base reset runs first. Then the strategy for this word's tutorial type is resolved
		/// and given the world, player data and audio services.
		/// </summary>
		protected override IPromise ResetForRound() {
			return Sequence(
				base.ResetForRound,
				() => {
					_tutorialStrategy = _tutorialStrategyResolver.GetStrategy(PlayerDataService.CurrentWordTutorialType);
					_tutorialStrategy.WorldController = WorldController;
					_tutorialStrategy.PlayerDataService = PlayerDataService;
					_tutorialStrategy.GameAudioService = GameAudioService;
					
					return Promise.Resolved();
				},
				() => {
					// Settings is assigned in a later step than the other services. IsHelpingOnWA
					// is cleared so wrong-answer scaffolding from the last round does not carry
					// over.
					_tutorialStrategy.Settings = Settings;
					_tutorialStrategy.IsHelpingOnWA = false;
					
					// Set initial visibilities.
					WorldController.SetDogDividersVisibility(false);
					WorldController.EnableSeekBar(false);
					WorldController.GenerateCard(PlayerDataService.CurrentWord, PlayerDataService.CurrentSprite);
					// The card is generated hidden. PlayQuestionSequence shows its sprite, and the
					// correct-answer sequence shows it fully.
					WorldController.SetCardState(CardState.Hidden);
					WorldController.MakeDogShowSpawnedCard();
					WorldController.ShowMainArea();
					
					// Set validity strategy answer.
					ValidityStrategy.SetAnswer(PlayerDataService.CurrentAnswer);
					
					// Reset score players
					ScoreService.ResetForRound();
					
					// Round 0, or a negative index, uses the first setup line; every later round
					// uses the second.
					_currentRoundFeedDogVoKey = PlayerDataService.CurrentRoundIndex <= 0 ? Settings.InstructionVoKeys.RoundSetup1 : Settings.InstructionVoKeys.RoundSetup2;
					// The intro helping hand demonstrates on the top idle bone unless the child
					// touches another one first.
					_roundIntroRandomBone = WorldController.GetTopIdleBone();
					
					// A half-second pause before the goal index is set up and the round start
					// event is logged.
					return WaitPromiseService.Run(0.5f);
				},
				() => {
					SetupGoalIndex();
					return Promise.Resolved();
				},
				() => {
					// Tutorial strategies are told apart from normal ones only by whether their
					// type name contains "tutorial"; the same test appears throughout this class.
					var roundStartEvent = new RoundStartEvent(
						_tutorialStrategy.StrategyType.ToString().Contains("tutorial") ? "tutorial_round" : "gameplay_round",
						Guid.NewGuid().ToString(), 
						PlayerDataService.CurrentRoundIndex);

					// Local clock time is used for the round duration in PlayRoundOutroSequence.
					_roundStartTime = DateTime.Now;
					_roundStartEvent = roundStartEvent;

					// Each phoneme is wrapped in slashes for analytics, so "a" becomes "/a/".
					// Options and placed phonemes elsewhere use the same form.
					string[] currentAnswerArray = new string[PlayerDataService.CurrentAnswer.Length];
					for (int i = 0; i < PlayerDataService.CurrentAnswer.Length; i++)
						currentAnswerArray[i] = "/" + PlayerDataService.CurrentAnswer[i] + "/";
					
					string[] currentOptionsArray = new string[PlayerDataService.CurrentOptions.Length];
					for (int i = 0; i < PlayerDataService.CurrentOptions.Length; i++)
						currentOptionsArray[i] = "/" + PlayerDataService.CurrentOptions[i] + "/";
					
					roundStartEvent.SetTargetValue(currentAnswerArray);
					roundStartEvent.SetPossibleChoices(currentOptionsArray);
					roundStartEvent.AddField("target_word", PlayerDataService.CurrentWord);

					LearningAnalyticsService.AddAnalyticsEvent(roundStartEvent);
					
					return Promise.Resolved();
				}
			);
		}

		/// <summary>
		/// The steps are built into a list so the feed-the-dog line can be left out. The sequence
		/// is stored so a bone fed early can cancel it.
		/// </summary>
		protected override IPromise PlayRoundIntroSequence() {
			var sequenceToPlay = new List<Func<IPromise>>();
			
			int roundIndex = PlayerDataService.CurrentRoundIndex;
			// The line plays on round 0 and on odd rounds. Rounds 1, 3 and 5 hear it; rounds 2 and
			// 4 go straight to the dog's expression.
			if (roundIndex <= 0 || (roundIndex % 2 == 1))
			{
				sequenceToPlay.Add(() => GameAudioService.Play(_currentRoundFeedDogVoKey));
			}

			sequenceToPlay.Add(() => WorldController.MakeDogPlayExpression(DogExpression.ReleaseJaw));

			// The helping hand is started and not awaited, so the next step enables the bones
			// while the hand is moving.
			sequenceToPlay.Add(() => {
				_isIntroHelpingHandShowing = true;
				PlayIntroHelpingHandSequence();
				
				return Promise.Resolved();
			});
			
			// Only now can bones be dragged and the bone phase's inactivity timer start.
			sequenceToPlay.Add(() => {
				WorldController.SetAllBonesDraggableEnabled(true);
				_currentPracticePhase = GameplayPhase.DragBone;
				InactivityService.RestartTimer();
				return Promise.Resolved();
			});

			_roundIntroSequenceCompleted = Sequence(sequenceToPlay);
			return _roundIntroSequenceCompleted; 
		}


		/// <summary>
		/// Shows the hand only while the flag is set and a bone has been chosen; otherwise it hides
		/// the hand.
		/// </summary>
		private void PlayIntroHelpingHandSequence() {
			if (_isIntroHelpingHandShowing && _roundIntroRandomBone != null) {
				WorldController.HelpMoveBoneToMouth(_roundIntroRandomBone, false);
			}
			else {
				WorldController.HelpingHand.Hide();
			}
		}

		#endregion

		#region Round Questions

		/// <summary>
		/// Shows the card's picture, has the strategy spawn blurts with dragging off, and waits for
		/// them to walk to rest before the tutorial or normal instructions.
		/// </summary>
		protected override IPromise PlayQuestionSequence() {
			// Play question sequence. 
			WorldController.SetCardState(CardState.SpriteVisible);

			// Tutorial strategies spawn blurts for the answer's sounds only. Others spawn them for
			// the option set.
			var sounds = _tutorialStrategy.StrategyType.ToString().Contains("tutorial")
				? PlayerDataService.CurrentAnswer
				: PlayerDataService.CurrentOptions;
			
			_tutorialStrategy.GenerateBlurts(sounds);
			WorldController.SetAllBlurtsDraggableEnabled(false);
			WorldController.SetDogDividersVisibility(true);
			
			var sequence = _tutorialStrategy.WalkBlurtsToRestPositions();

			if (_tutorialStrategy.StrategyType.ToString().Contains("tutorial"))
			{
				// In tutorial rounds the scoreboard goes into tutorial mode and its first slot is
				// reset.
				WorldController.ScoreBoard.IsTutorial = true;
				WorldController.ScoreBoard.ResetFirstSlot();
				return sequence.Chain(OnBlurtsComeToRestTutorial);
			}

			return sequence.Chain(OnBlurtsComeToRestNormal);
		}

		/// <summary>
		/// Voices the target position question while pulsing its goal box, says the word, and
		/// enables the blurts with an attraction expression and a burst. After the drag
		/// instruction, the drag phase and inactivity timer begin.
		/// </summary>
		private IPromise OnBlurtsComeToRestNormal() {

			return Sequence(
				() => All(
					GameAudioService.Play(Settings.InstructionVoKeys.IndexSoundInWordQuestion[_currentTargetGoalIndex]),
					WorldController.PlayGoalVfx(_currentTargetGoalIndexAsArray, GoalBoxVfxType.Pulse)
				),
				() => {
					string wordEmphasizedVoKey = string.Format(Settings.NarratorVoKeys.WordFormat, PlayerDataService.CurrentWord);
					return GameAudioService.Play(wordEmphasizedVoKey);
				},
				() => {
					WorldController.MakeBlurtsPlayExpression(BlurtExpression.Attraction, true, true); 
					WorldController.PlayGoalVfx(_currentTargetGoalIndexAsArray, GoalBoxVfxType.Burst);
					WorldController.SetAllBlurtsDraggableEnabled(true);
				
					return GameAudioService.Play(Settings.InstructionVoKeys.DragToBox);
				},
				() => {
					// Idle interactions and the timer start only after all instructions, so
					// prompts cannot overlap them.
					SetIdleInteractionsAllowed(true);
					_currentPracticePhase = GameplayPhase.DragBlurt;
					InactivityService.RestartTimer();
					return Promise.Resolved();
				}
			);
		}

		/// <summary>
		/// Logs the round end event, then plays the strategy's outro and fills in the end-of-round
		/// score data.
		/// </summary>
		private IPromise PlayRoundOutroSequence() {
			SetIdleInteractionsAllowed(false);
			
			var roundEndEvent = new RoundEndEvent(
				(long) (DateTime.Now - _roundStartTime).TotalMilliseconds,
				ScoreService.IsPerfectAnswer() ? 1 : 0,
				_roundStartEvent.UnitName,
				_roundStartEvent.UnitUuid,
				_roundStartEvent.UnitSequenceIndex
			);
			
			// Cleared so the next round builds a fresh start event.
			_roundStartEvent = null;
			
			roundEndEvent.SetUsedScaffolding(UsedScaffolding);
			// The attempt count is the number of wrong submissions plus one, so a round solved on
			// the third submit records 3.
			roundEndEvent.SetAttempts(ScoreService.RoundWrongAttemptsCount + 1);
			
			LearningAnalyticsService.AddAnalyticsEvent(roundEndEvent);

			return _tutorialStrategy.PlayRoundOutroSequence().Then(ScoreService.PopulateEndActivityRoundData).Then(() => Promise.Resolved());
		}

		/// <summary>
		/// Runs the tutorial walkthrough. It introduces the word's sounds, mixes the blurts, asks
		/// for the target sound, makes the child tap each blurt, then shows the target blurt being
		/// dragged to its box. The target phoneme and blurt are looked up once, before the steps
		/// run.
		/// </summary>
		private IPromise OnBlurtsComeToRestTutorial() {
			var answer = PlayerDataService.CurrentAnswer;
			string targetPhoneme = answer[_currentTargetGoalIndex]; 
			
			var targetBlurt = WorldController.GetBlurtBySound(targetPhoneme);
			string currentWord = PlayerDataService.CurrentWord;

			return Sequence(
				() => {
					// The general instructions are skipped for a tutorial at position 0, the very
					// first walkthrough. They play for later positions and non-tutorial
					// strategies.
					if (!_tutorialStrategy.StrategyType.ToString().Contains("tutorial") || PlayerDataService.Position != 0) {
						WorldController.PlayGoalVfx(_currentTargetGoalIndexAsArray, GoalBoxVfxType.Burst);
						return GameAudioService.Play(Settings.InstructionVoKeys.RoundInstructions);
					}
					return Promise.Resolved();
				},
				() =>
				{
					if (!_tutorialStrategy.StrategyType.ToString().Contains("tutorial") || PlayerDataService.Position != 0)
					{
						return GameAudioService.Play(Settings.InstructionVoKeys.ListenCarefully);
					}
					return Promise.Resolved();
				},
				() => {
					// Idle interactions stay off while the sounds are demonstrated.
					SetIdleInteractionsAllowed(false);
					var voKey = string.Format(Settings.TutorialVoKeys.TheSoundsInWordFormat, currentWord);
					return GameAudioService.Play(voKey);
				},
				() => PlayIndividualPhonemesSequence(),
				() => GameAudioService.Play(Settings.TutorialVoKeys.SoundsAreMixed),
				() => {
					// Mixing depends on the target index: index 0 and index 1 shuffle with
					// different arguments, and any other index only plays the attraction
					// expression.
					switch (_currentTargetGoalIndex) {
						case 0: 
							return WorldController.ShuffleBlurtsOrder(true);
						
						case 1: 
							return WorldController.ShuffleBlurtsOrder(false);
						
						default: 
							return WorldController.MakeBlurtsPlayExpression(BlurtExpression.Attraction, false, true);
					}
				},
				() =>
				{
					var ckey = string.Format(Settings.TutorialVoKeys.CanFindIndexSoundInWordFormats[_currentTargetGoalIndex],
						PlayerDataService.CurrentWord);
					return GameAudioService.Play(ckey);
				},
				() => GameAudioService.Play(Settings.FeedbackVoKeys.Listen),
				() =>
				{
					string voKey = string.Format(Settings.NarratorVoKeys.WordSegmentedFormat, currentWord, (_currentTargetGoalIndex + 1).ToString());
					return GameAudioService.Play(voKey);
				},
				() =>
				{
					var voKey = string.Format(Settings.TutorialVoKeys.IndexSoundInWordIsFormats[_currentTargetGoalIndex], currentWord);
					return GameAudioService.Play(voKey);
				},
				() => WorldController.PlayGoalVfx(_currentTargetGoalIndexAsArray, GoalBoxVfxType.Pulse),
				() => {
					WorldController.MakeBlurtsPlayExpression(BlurtExpression.Attraction, true, true);

					var voKey = string.Format(Settings.TutorialVoKeys.TapTheBlurtToFindSoundFormat, targetPhoneme);
					return GameAudioService.Play(voKey);
				},
				() => {
					WorldController.HelpingHand.Hide();
					return Promise.Resolved();
				},
				() => {
					// One step is built for each unplaced blurt, so the child taps them in list
					// order. While drags are disallowed, Down, Drag and End return early, and only
					// Begin reacts.
					_tutorialStrategy.AreBlurtDragsAllowed = false;
					var blurts = WorldController.GetUnplacedBlurts();
					var step = new Func<IPromise>[blurts.Count];
					
					for (int i = 0; i < blurts.Count; i++) {
						int iLocal = i;
						// Each step enables only its own blurt, hovers the hand over it, enters
						// TapBlurts and waits for the click promise. iLocal keeps each closure
						// bound to its own index.
						step[i] = () => {
							var currentBlurt = blurts[iLocal];
							WorldController.SetAllBlurtsDraggableEnabled(false);
							currentBlurt.IsDraggableEnabled = true;
							WorldController.HoverHelpingHandOnBlurt(currentBlurt, true);
							
							_currentPracticePhase = GameplayPhase.TapBlurts;
							InactivityService.RestartTimer();
							
							return WaitUntilTutorialBlurtIsClicked();
						};
					}

					return  Sequence(step);
				},
				() => GameAudioService.Play(string.Format(Settings.TutorialVoKeys.FoundIt, currentWord)),
				() => PlayIndividualPhoneme(targetBlurt, BlurtExpression.Attraction),
				() => GameAudioService.Play(Settings.TutorialVoKeys.ToTheIndexBoxKeys[_currentTargetGoalIndex]),
				() => {
					// After the taps, drags are allowed again and the hand shows the target blurt
					// going to the target box.
					_tutorialStrategy.AreBlurtDragsAllowed = true;
					_currentPracticePhase = GameplayPhase.DragBlurt;
					InactivityService.RestartTimer();
					
					_isBlurtHelpingHandShowing = true;
					PlayBlurtHelpingHandSequence(targetBlurt, _currentTargetGoalIndex);
					
					return Promise.Resolved();
				},
				() => {
					// This is the last step of the tutorial - So let's remove all visual muddle and just focus on the draggable one.
					WorldController.SetAllBlurtsDraggableEnabled(false);
					// Only the target blurt stays draggable, so the last tutorial step can only be
					// done with the correct sound.
					targetBlurt.IsDraggableEnabled = true;
					SetIdleInteractionsAllowed(true);
					return Promise.Resolved();
				}
			);
		}
		
		/// <summary>
		/// Replaces any earlier pending promise. The blurt Begin handler resolves it.
		/// </summary>
		private IPromise WaitUntilTutorialBlurtIsClicked() {
			_tutorialBlurtClickPromise = new Promise();
			return _tutorialBlurtClickPromise;
		}

		#endregion
		
		#region Draggables
		
		/// <summary>
		/// Handles bone feeding for the round intro. Down takes hold of the bone, Drag tracks
		/// whether it is over the mouth, End feeds it or sends it back, and Up logs a tap when no
		/// drag happened.
		/// </summary>
		protected override void OnBoneDragged(object sender, DraggableEventArgs args) {
			var bone = sender as IBoneController;
			if(bone == null) { return; }

			// The touched bone becomes the one the intro hand demonstrates with if the bone is
			// sent back.
			_roundIntroRandomBone = bone;
			
			switch (args.DragType) {
				// On press, the inactivity timer and prompt VO stop, the hand is hidden, and every
				// other bone is locked. The bone jumps to the pointer and becomes Held.
				case DraggableEventArgs.EventType.Down:
                	InactivityService.CancelTimer();
                    ClearInactivityVO();

					GameAudioService.Play(Settings.SFXKeys.Pickup);
					
					_isIntroHelpingHandShowing = false;
					WorldController.CancelHelpingHandMovement();
					WorldController.HelpingHand.Hide();
					WorldController.SetAllBonesDraggableEnabled(false);
					bone.IsDraggableEnabled = true;
					
					GameAudioService.Stop(_currentRoundFeedDogVoKey);
					GameAudioService.Stop(Settings.InstructionVoKeys.FeedBonePrompt1);
					GameAudioService.Stop(Settings.InstructionVoKeys.FeedBonePrompt2);
					
					// The bone is placed under the pointer straight away, not at the first Drag
					// event.
					WorldController.MoveBoneToScreenPosProjectedOnDefaultPlane(bone, Input.mousePosition);
					bone.State = BoneState.Held;

					_dragStartTime = DateTime.Now;
					_dragStartPosition = bone.Position;
					LearningAnalyticsService.LogDragBegin(bone.Position, "bone", true);
					
					_isDragEvent = true;
					break;

				// A drag that starts while the hand is visible counts as guided. The hand is then
				// told to keep moving this bone to the mouth after being hidden.
				case DraggableEventArgs.EventType.Begin:
					_isIntroHelpingHandShowing = false;

					if (WorldController.HelpingHand.IsVisible) {
                    	_guidedDrag = true;
                    }

					WorldController.CancelHelpingHandMovement();
					WorldController.HelpingHand.Hide();
					WorldController.SetAllBonesDraggableEnabled(false);
					// Bones are kinematic for the whole drag and return to normal at End.
					WorldController.SetAllBonesKinematicEnabled(true);
					bone.IsDraggableEnabled = true;
					
					if (_guidedDrag) {
						WorldController.HelpMoveBoneToMouth(_roundIntroRandomBone, false);
					}
					break;

				case DraggableEventArgs.EventType.Drag:
					WorldController.MoveBoneToScreenPosProjectedOnDefaultPlane(bone, Input.mousePosition);
					
					// FeedReady only while the bone is over the dog's mouth. Moving it off sets it
					// back to Held, so End decides by the last position.
					bool isOnMouth = WorldController.IsBoneProjectedOnDogMouth(bone);
					bone.State = isOnMouth ? BoneState.FeedReady : BoneState.Held;
					break;

				// A bone released while FeedReady is eaten. Otherwise it returns to its spawn
				// region, and OnBoneReturnedToPile counts that as a wrong feed.
				case DraggableEventArgs.EventType.End:
					string destination = "home";
					if (bone.State == BoneState.FeedReady) {
						destination = "hound_mouth";
						_guidedDrag = false;
						
						_currentPracticePhase = GameplayPhase.None;
						
						// The phase goes to None so no inactivity prompt fires while the bone is
						// eaten. OnBoneFedToDog runs only after the eating animation.
						WorldController.ConsumeBoneInDogMouth(bone).Then(
							() => {
								if (_isIntroHelpingHandShowing) {
									_isIntroHelpingHandShowing = false;
								}
							
								OnBoneFedToDog();
								bone.State = BoneState.Consumed;
							}
						);
						// Requests cancellation of any intro steps still pending, such as the
						// helping hand or enabling bones, because the child has already fed the
						// dog.
						_roundIntroSequenceCompleted.RequestCancel();
						GameAudioService.Stop(_currentRoundFeedDogVoKey);
					}
					else {
						// All bones stay locked until the returned bone lands.
						// OnBoneReturnedToPile then re-enables them.
						WorldController.SetAllBonesDraggableEnabled(false);
						WorldController.ReturnBoneToSpawnRegion(bone).Chain(OnBoneReturnedToPile);
						
						bone.State = BoneState.Idle;
						
						if (_isIntroHelpingHandShowing) { PlayIntroHelpingHandSequence(); }
						_currentPracticePhase = GameplayPhase.DragBone;
						InactivityService.RestartTimer(); // Necessitate this after drop phase so that we are listening.
					}

					WorldController.SetAllBonesKinematicEnabled(false);
					
					// The drag end event measures from the Down position and time recorded above;
					// the destination is either "home" or the dog's mouth.
					var dragEndEvent = new DragEndInteractionEvent(bone.Position, _dragStartPosition, "bone", (long) (DateTime.Now - _dragStartTime).TotalMilliseconds);
					dragEndEvent.SetDestinationObjectName(destination);
					dragEndEvent.SetDestinationEmpty(true);
					
					LearningAnalyticsService.AddAnalyticsEvent(dragEndEvent);
					
					_isDragEvent = false;
					break;

				// Up fires after End on a drag, so _isDragEvent being false here means a plain
				// tap.
				case DraggableEventArgs.EventType.Up:
					if (!_isDragEvent)
						LearningAnalyticsService.LogTap(bone.Position, bone.IsDraggableEnabled, "bone");
					break;
				
				default: 
					break;
			}
		}

		/// <summary>
		/// Counts a wrong bone feed. Once the score service reports too many, the two feed-bone
		/// prompts play with bones locked and the hand is shown again. Otherwise the round's feed
		/// line replays and the hand demonstrates on the top idle bone.
		/// </summary>
		private IPromise OnBoneReturnedToPile() {
			ScoreService.AddWrongBoneFeed();

			var sequenceParts = new List<Func<IPromise>>();

			// The check runs after AddWrongBoneFeed, so the feed just counted is included.
			if (ScoreService.AreTooManyWrongBoneFeeds()) {
				sequenceParts.AddRange(new Func<IPromise>[] {
						() => {
							WorldController.SetAllBonesDraggableEnabled(false);
							
							GameAudioService.Stop(_currentRoundFeedDogVoKey, true);
							return GameAudioService.Play(Settings.InstructionVoKeys.FeedBonePrompt1);
						},
						() => {
							return GameAudioService.Play(Settings.InstructionVoKeys.FeedBonePrompt2);
						},
						() => {
							// A new demo bone is chosen only if none is held, so the bone the
							// child last touched stays the demonstrated one.
							if (_roundIntroRandomBone == null) {
								_roundIntroRandomBone = WorldController.GetTopIdleBone();
							}

							WorldController.SetAllBonesDraggableEnabled(true);
							_isIntroHelpingHandShowing = true;
							PlayIntroHelpingHandSequence();

							return Promise.Resolved();
						}
					}
				);
			} else {
				// On the light path, bones are enabled before the line plays, so the child can act
				// without waiting for it.
				sequenceParts.AddRange(new Func<IPromise>[] {
						() => {
							WorldController.SetAllBonesDraggableEnabled(true);
							return GameAudioService.Play(_currentRoundFeedDogVoKey);
						},
						() => {
							_isIntroHelpingHandShowing = true;
							_roundIntroRandomBone = WorldController.GetTopIdleBone();
							PlayIntroHelpingHandSequence();
						
							return Promise.Resolved();
						}
					}
				);
			}
			
			return Sequence(sequenceParts);
		}
		
		/// <summary>
		/// Handles blurt taps and drags. Begin plays the blurt's phoneme and resolves a pending
		/// tutorial tap. Down lifts the blurt out of any goal. End places it in a goal box or walks
		/// it back. Up logs taps. Down, Drag and End do nothing while the strategy disallows drags.
		/// </summary>
		protected override void OnBlurtDragged(object sender, DraggableEventArgs args) {
			var blurt = sender as IBlurtController;
			if(blurt == null) { return; }
			
			// The analytics id is the blurt's index in the blurt list, found by scanning from
			// index 1. If no later index matches, it stays 0.
			int blurtId = 0;
			List<IBlurtController> allBlurts = WorldController.GetAllBlurts();
			
			for(int i = 1; i < allBlurts.Count; i++)
			{
				if(blurt == allBlurts[i])
				{
					blurtId = i;
				}
			}
				
			// Here we would listen to the different events that we want to handle.
			switch (args.DragType) {
				// Begin runs even while drags are disallowed. During the tutorial tap steps, this
				// is the branch that resolves the pending click promise.
				case DraggableEventArgs.EventType.Begin:
                    InactivityService.CancelTimer();
                    ClearInactivityVO();

					if (WorldController.HelpingHand.IsVisible) {
                    	_guidedDrag = true;
                    }
					
					WorldController.CancelHelpingHandMovement();
					WorldController.HelpingHand.Hide();

					// In a tutorial tap step, the strategy updates the blurt states before the
					// phoneme plays.
					if (_tutorialBlurtClickPromise != null) {
						_tutorialStrategy.SetBlurtStatesAfterClick();
					}

					WorldController.SetBlurtsLookAtTarget(blurt);
					
					// Play the sound effect of the blurt and play its expression. 
					PlayIndividualPhoneme(blurt, BlurtExpression.PhonemeJump).Then(() => {
						// The tap step's promise is resolved only after the tapped blurt's phoneme
						// finishes, so the next tap step cannot start over it.
						if (_tutorialBlurtClickPromise != null)
						{
							var promise = _tutorialBlurtClickPromise;	// Store a copy so we can nullify it before resolving.
							_tutorialBlurtClickPromise = null;
							promise.Resolve();
						}

						// Clear the head looking at target - it gets reset if lerping is still active.
						if (blurt.State != BlurtState.Held) {
							// If the blurt was dropped before the phoneme ended, the look target
							// is cleared and the timer restarts. If it is still held, End does
							// both.
							WorldController.SetBlurtsLookAtTarget(null);
							
							InactivityService.RestartTimer();
						}
						
						// A guided drag gets the blurt-to-goal hand again after the phoneme, for
						// the same blurt and the target box.
						if (_guidedDrag) {
							PlayBlurtHelpingHandSequence(blurt, _currentTargetGoalIndex);
						}
					});
					break;
				
				case DraggableEventArgs.EventType.Down:
					GameAudioService.Play(Settings.SFXKeys.Pickup);

					// The pickup sound still plays when drags are disallowed, but nothing is
					// lifted.
					if (!_tutorialStrategy.AreBlurtDragsAllowed) { return; }
					
					_isBlurtHelpingHandShowing = false;
					WorldController.CancelHelpingHandMovement();
					WorldController.HelpingHand.Hide();
					WorldController.SetAllBlurtsDraggableEnabled(false);
					
					blurt.IsDraggableEnabled = true;
					blurt.AreIdleBreaksEnabled = true;
					blurt.State = BlurtState.Held;
					
					// A picked-up blurt leaves its goal and its option is removed from the
					// validity strategy right away. The answer has no entry for it for the whole
					// drag.
					bool blurtWasInGoalBox = WorldController.RemoveBlurtFromAnyGoal(blurt);
					
					// Used to lock submit button in case the blurt is quickly dragged to goal box.
					if (blurtWasInGoalBox) {
						// Submit is locked at once, so a blurt lifted out and quickly dropped back
						// cannot leave a stale enabled button.
						WorldController.SetSubmitButtonEnabled(false, immediateChange: true);
						_removedBlurt = blurt;
					}
					else {
						_removedBlurt = null;
					}

					ValidityStrategy.TryRemoveOption(blurt.SoundId);
					
					//Analytics drag start events
					var beginInteractionEvent = new DragBeginInteractionEvent(blurt.View.CenterPosition, "blurt_" + blurtId.ToString(), blurt.IsDraggableEnabled);
					beginInteractionEvent.SetObjectValue("/" + blurt.SoundId + "/");
					// The drag start time and position are shared by the drag end events logged at
					// End.
					_dragStartTime = DateTime.Now;
					_dragStartPosition = blurt.View.CenterPosition;
						
						
					LearningAnalyticsService.AddAnalyticsEvent(beginInteractionEvent);
					
					_isDragEvent = true;
					break;

				case DraggableEventArgs.EventType.Drag:
					// Movement follows the pointer projected on the default plane only while drags
					// are allowed.
					if (!_tutorialStrategy.AreBlurtDragsAllowed) { return; }

					WorldController.MoveBlurtToScreenPosProjectedOnDefaultPlane(blurt, Input.mousePosition);
					break;

				case DraggableEventArgs.EventType.End:
					string destination = "home";
					bool isEmptyObjectName = true;

					// When drags are allowed, every blurt becomes draggable again after a drop.
					// The exception is the wrong-answer scaffolding, which keeps only the target
					// blurt enabled.
					if (!_tutorialStrategy.AreBlurtDragsAllowed) { return; }
					if (!_tutorialStrategy.IsHelpingOnWA) { WorldController.SetAllBlurtsDraggableEnabled(true); }
					// Key reports whether the blurt is over any goal box, and Value gives that
					// box's index.
					var blurtState = WorldController.IsBlurtProjectedOnAnyGoalBox(blurt);
					
					bool isInGoalBlurt = blurtState.Key;
					int goalTarget = blurtState.Value;
	
					// Check if this blurt should be snapped to the goal box for UX.
					if (isInGoalBlurt) {
						
						// The validity strategy may force a different box index, so the drop snaps
						// there whatever box it was released over.
						var goalForceState = ValidityStrategy.ShouldForceSnapBlurtToGoal(); 
						if (goalForceState.Key) {
							// Forcibly change lateral placement.
							goalTarget = goalForceState.Value;
						}
						
						destination = "answer_box";
					}
					
					// Placement uses a 0.015 tolerance. It reports a blurt it displaced from that
					// box, if any, and a return sequence that is not used here.
					if (isInGoalBlurt && WorldController.TryPlaceBlurtAtGoal(
							blurt, goalTarget, 
							0.015f,
							out var blurtToRemove,
							out var returnToDefaultPlaneSequence
						)
					) {
						
						// A displaced blurt is locked and set Moving while it walks back. It
						// becomes Idle and draggable once it arrives. It also leaves the goal and
						// the answer, and an analytics event records it leaving the drop target.
						if (blurtToRemove != null) {
							blurtToRemove.IsDraggableEnabled = false;
							blurtToRemove.State = BlurtState.Moving;
							WorldController.WalkBlurtToDefaultPlane(blurtToRemove, true).Then(() => {
								blurtToRemove.IsDraggableEnabled = true; 
								blurtToRemove.State = BlurtState.Idle;
							});
							
							WorldController.RemoveBlurtFromAnyGoal(blurtToRemove);

							ValidityStrategy.TryRemoveOption(blurtToRemove.SoundId);

							var otherBlurtSoundID = "/" + blurtToRemove.SoundId +"/";
							var dropOtherBlurtState = WorldController.GetBlurtPlacedPhonemes();
							
							// The blurt being dropped is taken out of the placed-phoneme list for
							// the displaced blurt's event, so that event does not yet show the new
							// placement.
							for(int i = 0; i < dropOtherBlurtState.Count; i++){
                                if(dropOtherBlurtState[i].Equals("/" + blurt.SoundId +"/"))
								{
									dropOtherBlurtState.RemoveAt(i);
								}
							}
							
							// A drop onto a box that held a blurt is logged as a non-empty
							// destination.
							isEmptyObjectName = false;
							
							var otherAnswerChangeEvent = new AnswerChangeEvent(AnswerChangeEvent.EventType.NotInDropTarget, otherBlurtSoundID, dropOtherBlurtState);
							otherAnswerChangeEvent.SetAnswerDropzone("answer_box");
							LearningAnalyticsService.AddAnalyticsEvent(otherAnswerChangeEvent);
						}

						var dragEndEvent = new DragEndInteractionEvent(blurt.View.CenterPosition, _dragStartPosition, "blurt_" + blurtId.ToString(), (long) (DateTime.Now - _dragStartTime).TotalMilliseconds);
						dragEndEvent.SetDestinationObjectName(destination);
						dragEndEvent.SetObjectValue("/" + blurt.SoundId + "/");
						dragEndEvent.SetDestinationEmpty(isEmptyObjectName);
						
						LearningAnalyticsService.AddAnalyticsEvent(dragEndEvent);
						
						// The option is recorded in the validity strategy before the answer change
						// event, so the event and the submit check below see the new placement.
						ValidityStrategy.TryPlaceOption(blurt.SoundId, goalTarget);
						blurt.AnimatorLinkPosition = goalTarget;
						blurt.State = BlurtState.Placed;
						
						var currentBlurtSoundID = "/" + blurt.SoundId +"/";
						var dropBlurtState = WorldController.GetBlurtPlacedPhonemes();
						
						var answerChangeEvent = new AnswerChangeEvent(AnswerChangeEvent.EventType.InDropTarget, currentBlurtSoundID, dropBlurtState);
						answerChangeEvent.SetAnswerDropzone("answer_box");
						LearningAnalyticsService.AddAnalyticsEvent(answerChangeEvent);
						
						// Disable helping hand if active.
						WorldController.HelpingHand.Hide();
						_guidedDrag = false;
						WorldController.PlayGoalVfx(_currentTargetGoalIndexAsArray, GoalBoxVfxType.Burst);
						
						// On every blurt change, try updating the state of the submit button / the unlock the blurts.
						if (ValidityStrategy.AreBlurtsReadyForSubmission()) {
							// When the answer is complete, submit is enabled and the phase goes to
							// None until the strategy's submit prompt finishes. Only then does the
							// Submit phase and its inactivity timer begin, and the card becomes
							// clickable.
							WorldController.SetSubmitButtonEnabled(true, immediateChange: true);
							_currentPracticePhase = GameplayPhase.None;
							
							_submitPrompt = _tutorialStrategy.OnSubmitButtonNotClickedInactivity(_tutorialStrategy.IsHelpingOnWA)
								.Chain(() => {
										_currentPracticePhase = GameplayPhase.Submit;
										
										InactivityService.RestartTimer();
									WorldController.IsCardClickable = true;
									return Promise.Resolved();
								});
							
							
							// During wrong-answer scaffolding, the placed blurt is locked once the
							// answer is ready.
							if (_tutorialStrategy.IsHelpingOnWA)
							{
								blurt.IsDraggableEnabled = false;
							}
						}
					}
					
					// Any blurt not placed, whether released away from a box or rejected by
					// TryPlaceBlurtAtGoal, is removed from goals and the answer and walks back. It
					// stays locked until it arrives.
					if (blurt.State != BlurtState.Placed) {
						blurt.IsDraggableEnabled = false;
						
						ValidityStrategy.TryRemoveOption(blurt.SoundId);
						WorldController.RemoveBlurtFromAnyGoal(blurt);

						// Removal analytics are logged only when this blurt was pulled from a goal
						// on Down; a blurt that was never in a box logs no drag end here.
						if (blurt == _removedBlurt) {
							var blurtSoundID = "/" + blurt.SoundId +"/";
							var dropBlurtState = WorldController.GetBlurtPlacedPhonemes().ToArray();
							
							var dragEndEvent = new DragEndInteractionEvent(blurt.View.CenterPosition, _dragStartPosition, "blurt_" + blurtId.ToString(), (long) (DateTime.Now - _dragStartTime).TotalMilliseconds);
							dragEndEvent.SetDestinationObjectName(destination);
							dragEndEvent.SetObjectValue("/" + blurt.SoundId + "/");
							dragEndEvent.SetDestinationEmpty(isEmptyObjectName);
							LearningAnalyticsService.AddAnalyticsEvent(dragEndEvent);
							
							// REMOVAL ACTIONS
							var removalAnswerChangeEvent = new AnswerChangeEvent(AnswerChangeEvent.EventType.NotInDropTarget, blurtSoundID, dropBlurtState);
							removalAnswerChangeEvent.SetAnswerDropzone("answer_box");
							LearningAnalyticsService.AddAnalyticsEvent(removalAnswerChangeEvent);
						}
						
						// After the walk back, the phase returns to DragBlurt unless the answer is
						// still complete. During scaffolding the hand shows the blurt going to the
						// target box again.
						WorldController.WalkBlurtToDefaultPlane(blurt, true).Then(() => {
							// On every blurt change, try updating the state of the submit button / the unlock the blurts.
							if (!ValidityStrategy.AreBlurtsReadyForSubmission()) {
								_currentPracticePhase = GameplayPhase.DragBlurt;
							}
						
							InactivityService.RestartTimer(); // Restart timer after blurt has returned to idle.
							blurt.IsDraggableEnabled = true;
							blurt.State = BlurtState.Idle;

							if (_tutorialStrategy.IsHelpingOnWA) {
								_isBlurtHelpingHandShowing = true;
								PlayBlurtHelpingHandSequence(blurt, _currentTargetGoalIndex);
							}
						});
					}

					_isDragEvent = false;
					WorldController.SetBlurtsLookAtTarget(null);
					_isDragEvent = false;
					break;


				case DraggableEventArgs.EventType.Up:
					// A tap is logged only for an enabled blurt with no drag in progress. During
					// scaffolding, a tap also replays the hand for that blurt.
					if (!_isDragEvent && blurt.IsDraggableEnabled) {
						var tapInteractionEvent = new TapInteractionEvent(blurt.View.CenterPosition, "blurt_" + blurtId.ToString(), blurt.IsDraggableEnabled);
						tapInteractionEvent.SetObjectValue("/" + blurt.SoundId + "/");
						LearningAnalyticsService.AddAnalyticsEvent(tapInteractionEvent);
						
						if (_tutorialStrategy.IsHelpingOnWA)
						{
							_isBlurtHelpingHandShowing = true;
							PlayBlurtHelpingHandSequence(blurt, _currentTargetGoalIndex);
						}
					}
					break;
				default: 
					break;
			}
		}

		/// <summary>
		/// A blurt becoming Idle or Held disables submit whenever the answer is no longer complete.
		/// Other known states leave the button alone.
		/// </summary>
		protected override void OnBlurtStateChanged(object sender, BlurtStateChangedArgs args) {
			switch (args.State) {
				case BlurtState.Idle:
				case BlurtState.Held:
					if (!ValidityStrategy.AreBlurtsReadyForSubmission()) {
						WorldController.SetSubmitButtonEnabled(false, immediateChange: true);
					}
					break;
				case BlurtState.Placed:
				case BlurtState.Finished:
				case BlurtState.Celebrating:
				case BlurtState.Moving:
					break;
				default:
					// A state outside the listed cases throws.
					throw new ArgumentOutOfRangeException();
			}
		}
		
		#endregion

		#region Inactivity

		/// <summary>
		/// Pausing stops the inactivity timer. During the bone phase, bones are made kinematic
		/// while paused.
		/// </summary>
		protected override void OnPause() {
			base.OnPause();
			InactivityService?.CancelTimer();
			if (_currentPracticePhase == GameplayPhase.DragBone)
				WorldController.SetAllBonesKinematicEnabled(true);
		}

		protected override void OnResume() {
			base.OnResume();
			// The timer restarts on resume only when an interactive phase is active. In None, a
			// sequence is running and restarts it itself.
			if (_currentPracticePhase != GameplayPhase.None)
				InactivityService.RestartTimer();
			if (_currentPracticePhase == GameplayPhase.DragBone) 
				WorldController.SetAllBonesKinematicEnabled(false);
		}

		/// <summary>
		/// Builds the inactivity prompt for the current phase. Idle interactions and the timer stay
		/// paused until the prompt ends. The sequence is stored so ClearInactivityVO can cancel it.
		/// </summary>
		protected override IPromise OnInactiveThresholdReached() {
			// The prompt is logged under "IP_" plus the phase name, such as "IP_DragBlurt",
			// together with the timer value.
			LearningAnalyticsService.LogInactivityPrompt("IP_" + _currentPracticePhase.ToString(), InactivityService.InactivityTimer);
			
			SetIdleInteractionsAllowed(false);
			InactivityService.PauseTimer(true);
			
			string wordVoKey = string.Format(Settings.NarratorVoKeys.WordFormat, PlayerDataService.CurrentWord);
			var sequence = new List<Func<IPromise>>();
			
			
			// None adds no prompt lines, so only the final step that re-enables idle interactions
			// and the timer runs.
			switch (_currentPracticePhase) {
				case GameplayPhase.DragBone:
					sequence.Add(() => GameAudioService.Play(_currentRoundFeedDogVoKey));
					break;
				
				// The tap prompt names the target position's sound, the same line the tutorial tap
				// instruction uses.
				case GameplayPhase.TapBlurts:
					sequence.Add(() => {
						string answer = PlayerDataService.CurrentAnswer[_currentTargetGoalIndex];

						// Play vo if not currently playing.
						WorldController.MakeBlurtsPlayExpression(BlurtExpression.Attraction, true, true);
						return GameAudioService.Play(string.Format(Settings.TutorialVoKeys.TapTheBlurtToFindSoundFormat, answer));
					});
					break;

				case GameplayPhase.DragBlurt:
					sequence.Add(() => {
						// Non-tutorial rounds add the attraction expression. Tutorial rounds
						// instead replay the target blurt's phoneme after the word.
						if (!_tutorialStrategy.StrategyType.ToString().Contains("tutorial")) {
							WorldController.MakeBlurtsPlayExpression(BlurtExpression.Attraction, true, true);
						}
						
						return GameAudioService.Play(Settings.FeedbackVoKeys.DragIndexSoundKeys[_currentTargetGoalIndex]);
					});
					sequence.Add(() => GameAudioService.Play(wordVoKey));
					sequence.Add(() => {
						if (_tutorialStrategy.StrategyType.ToString().Contains("tutorial")) {
							string targetPhoneme = PlayerDataService.CurrentAnswer[_currentTargetGoalIndex];
							var targetBlurt = WorldController.GetBlurtBySound(targetPhoneme);
						
							return PlayIndividualPhoneme(targetBlurt, BlurtExpression.Attraction);
						}
					
						return Promise.Resolved();
					});
					sequence.Add(() => GameAudioService.Play(Settings.TutorialVoKeys.ToTheIndexBoxKeys[_currentTargetGoalIndex]));
					break;

				// Tutorial rounds hear only the closing submit line. Others first hear the
				// position-specific start and the word.
				case GameplayPhase.Submit:
					if (_tutorialStrategy.StrategyType.ToString().Contains("tutorial")) {
						// First word practice
						sequence.Add(() => GameAudioService.Play(Settings.InstructionVoKeys.SubmitButtonInactivityEnd));

					} else {
						sequence.Add(() => GameAudioService.Play(Settings.InstructionVoKeys.SubmitButtonInactivityStartIndex[_currentTargetGoalIndex]));
						sequence.Add(() => GameAudioService.Play(wordVoKey));
						sequence.Add(() => GameAudioService.Play(Settings.InstructionVoKeys.SubmitButtonInactivityEnd));
					}

					break;
			}
			
			sequence.Add(() => {
				SetIdleInteractionsAllowed(true);
				// The card is made unclickable again after a bone phase prompt.
				if (_currentPracticePhase == GameplayPhase.DragBone)
					WorldController.IsCardClickable = false;

				InactivityService.PauseTimer(false);
				return Promise.Resolved();
			});

			_submitButtonInactivitySequence = Sequence(sequence);
			return _submitButtonInactivitySequence;
		}

		/// <summary>
		/// Stops every VO line an inactivity prompt or instruction in this class may be playing and
		/// requests cancellation of the stored prompt and submit sequences. It runs whenever the
		/// child acts or submits.
		/// </summary>
		private void ClearInactivityVO()
		{
			WorldController.CancelHelpingHandMovement();
			GameAudioService.Stop(_currentRoundFeedDogVoKey);

			// The target phoneme is used both to rebuild the tap prompt key and as a VO key of its
			// own.
			string headmicVoKey = PlayerDataService.CurrentAnswer[_currentTargetGoalIndex];
			GameAudioService.Stop(string.Format(Settings.TutorialVoKeys.TapTheBlurtToFindSoundFormat, headmicVoKey));
			GameAudioService.Stop(Settings.FeedbackVoKeys.DragIndexSoundKeys[_currentTargetGoalIndex]);
			GameAudioService.Stop(Settings.TutorialVoKeys.ToTheIndexBoxKeys[_currentTargetGoalIndex]);

			var narratorSoundKey = PlayerDataService.CurrentAnswer[_currentTargetGoalIndex];
			GameAudioService.Stop(narratorSoundKey);
			
			// Outside the bone phase, the target blurt's phoneme line is stopped as well; in the
			// bone phase the blurt is not looked up.
			if (_currentPracticePhase != GameplayPhase.DragBone)
			{
				var targetBlurt = WorldController.GetBlurtBySound(narratorSoundKey);
				var blurtVoKey = string.Format(Settings.BlurtVoKeys.PhonemeFormat, targetBlurt.SoundId);
				GameAudioService.Stop(blurtVoKey);
			}

			GameAudioService.Stop(Settings.InstructionVoKeys.SubmitButtonInactivityStartIndex[_currentTargetGoalIndex]);
			WorldController.PlaySubmitButtonAttractVfx(false);

			var wordLongVoKey = string.Format(Settings.NarratorVoKeys.WordFormat, PlayerDataService.CurrentWord);
			GameAudioService.Stop(wordLongVoKey);
			GameAudioService.Stop(Settings.InstructionVoKeys.SubmitButtonInactivityEnd);

			if(_submitButtonInactivitySequence != null) {
				_submitButtonInactivitySequence.RequestCancel();
			}
			
			GameAudioService.Stop(Settings.TutorialVoKeys.ThatsRight);

			if (_submitPrompt != null) {
				_submitPrompt.RequestCancel();
			}
		}

		#endregion

		#region Submit Sequences

		/// <summary>
		/// Sets the phase to None and stops prompts. Submit and goal VFX are locked while the base
		/// answer sequence plays. Then the answer is checked: a correct one plays the
		/// correct-answer sequence, the round outro and the next round; a wrong one plays the
		/// wrong-answer feedback. The submit is logged either way.
		/// </summary>
		protected override void OnSubmitButtonClicked(object sender, ClickableEventArgs args) {
			base.OnSubmitButtonClicked(sender, args);

			_currentPracticePhase = GameplayPhase.None;
			InactivityService.CancelTimer();
			ClearInactivityVO();
			
			bool isCorrect = true;
			var submitType = SubmitEvent.EventType.FirstAttempt;

			// The submit counts as a second attempt only after at least two wrong attempts this
			// round; one earlier wrong attempt still logs FirstAttempt.
			if (ScoreService.RoundWrongAttemptsCount >= 2) {
				submitType = SubmitEvent.EventType.SecondAttempt;
			}

			WorldController.HelpingHand.Hide();
			WorldController.SetSubmitButtonEnabled(false, immediateChange: true);
			WorldController.StopAllGoalVfx();

			SetIdleInteractionsAllowed(false); // Must disable idle actions because answer costs x1

			// The answer is judged only after the base answer sequence, so placements cannot
			// change mid-check because dragging was locked before it.
			PlayBaseAnswerSequence().Then(() => {
				var allPhonemes = new string[PlayerDataService.CurrentAnswer.Length];
				
				for (var i = 0; i < allPhonemes.Length; i++) {
					allPhonemes[i] = "/" + PlayerDataService.CurrentAnswer[i] + "/";
				}
				
				// The correct chain is started, not returned, so the submit is logged right away.
				// The placed phonemes are read before any of the correct-answer placement runs.
				if (ValidityStrategy.IsAnswerCorrect()) {
					PlayCaSequence().Chain(PlayRoundOutroSequence).Chain(TryStartNextRound);
				}
				else {
					isCorrect = false;
					PlayWaSequence();
				}
				
				LearningAnalyticsService.LogSubmit(
					isCorrect, 
					submitType,
					WorldController.GetBlurtPlacedPhonemes().ToArray(), 
					allPhonemes
				);
			});
		}
		
		/// <summary>
		/// Counts the answer as correct and locks blurts. Then every unplaced blurt goes to its
		/// correct goal, the sounds are replayed, and the blurts link, blend the word, ride the
		/// dog's back and celebrate.
		/// </summary>
		private IPromise PlayCaSequence() {
			ScoreService.AddAnswered();
			WorldController.SetAllBlurtsDraggableEnabled(false);
			
			return Sequence(
				() => {
					// Place and lock blurts into goals. 
					var unPlacedBlurts = WorldController.GetUnplacedBlurts();
					
					// One slot per goal box. GetCorrectIndexForOption must return 0, 1 or 2 here,
					// and a blurt with the same index as an earlier one overwrites its slot.
					var placementCalls = new Func<IPromise>[3];
					
					int lastIndex = 0;
					bool isReversed = false;
					
					foreach (var blurt in unPlacedBlurts) {
						int goalIndex = ValidityStrategy.GetCorrectIndexForOption(blurt.SoundId);

						// isReversed becomes true once a goal index is lower than the highest one
						// seen so far. For example, the order 0, 2, 1 sets it at 1, while 0, 1, 2
						// does not.
						if (!isReversed && goalIndex < lastIndex) {
							isReversed = true;
						}
						else {
							lastIndex = goalIndex;
						}

						// Each closure captures its own blurt and index. A placement runs only
						// when its slot is invoked below.
						placementCalls[goalIndex] = () => {
							WorldController.TryPlaceBlurtAtGoal(
								blurt,
								goalIndex,
								0.04f,
								out var _,
								out var returnToDefaultPlaneSequence
							);
								
							ValidityStrategy.TryPlaceOption(blurt.SoundId, goalIndex);
							blurt.AnimatorLinkPosition = goalIndex;
							blurt.State = BlurtState.Placed;
								
							return returnToDefaultPlaneSequence;
						};
					}
					
					// Out-of-order blurts are placed one at a time in goal order. In-order blurts
					// are placed all at once.
					if (isReversed) {
						var listItems = new List<Func<IPromise>>();
						
						foreach (var item in placementCalls) {
							if (item != null) {
								listItems.Add(item);
							}
						}

						return Sequence(listItems);
					}

					// Invoking each slot here starts all placements together, and All waits for
					// every returned sequence.
					var promiseItems = new List<IPromise>();
					foreach (var item in placementCalls) {
						if (item != null) {
							promiseItems.Add(item.Invoke());
						}
					}
					return All(promiseItems);
				},
				() => PlayIndividualPhonemesSequence(true),
				() => {
					// The dividers hide 0.75 seconds before the blurts link into a word.
					WorldController.SetDogDividersVisibility(false);
					return WaitPromiseService.Run(0.75f);
				},
				() => {
					// Two options -- Blurts moving then other blurts follow or blurts move and celebrate at the same time.
					WorldController.EnableSeekBar(true);
					
					// The seek bar appears before the dog spins its ears while the blurts play
					// their linking animation.
					return All(
						WorldController.MakeDogPlayExpression(DogExpression.SpinEars), 
						WorldController.PlayBlurtsLinking(true)
					);
				},
				PlayElongatedWordSequence,
				() => {
					WorldController.SetCardState(CardState.FullyVisible);
					return WorldController.MoveBlurtsToDogsBack();
				},
				PlayCombinedWord,
				() => WorldController.MakeDogPlayExpression(DogExpression.Celebration),
				CompleteCaSequence
			);
		}

		/// <summary>
		/// After half a second, a perfect answer plays the strategy's perfect sequence. Any other
		/// answer hides and destroys the card, has the blurts leave the dog's back, and offers
		/// another word if one exists. Both paths reset placed blurts and mark all blurts Finished.
		/// </summary>
		private IPromise CompleteCaSequence() {
			var sequence = new List<Func<IPromise>> {
				() => WaitPromiseService.Run(0.5f)
			};

			if (ScoreService.IsPerfectAnswer()) {
				sequence.Add(() => {
					// The flag is true only when the level is not yet passed and another round
					// exists.
					return _tutorialStrategy.PlayPerfectCaSequence(!ScoreService.HasPlayerPassedLevel() && PlayerDataService.DoesNextRoundExist());
				});
			}
			else {
				// The card is hidden as soon as the sequence is built, before the half-second
				// wait, and destroyed when its step runs.
				WorldController.SetCardState(CardState.Hidden);
				sequence.Add(() => {
					WorldController.DestroyCard();
					return Promise.Resolved();
				});
				sequence.Add(() => WorldController.LeaveDogsBack(false));

				if (PlayerDataService.DoesNextRoundExist()) {
					sequence.Add(() => GameAudioService.Play(Settings.FeedbackVoKeys.TryAnother));
				}
			}

			sequence.Add(() => ResetPlacedBlurts(false));
			sequence.Add(() => {
				WorldController.SetAllBlurtsStates(BlurtState.Finished);
				return Promise.Resolved();
			});
			
			return Sequence(sequence);
		}

		/// <summary>
		/// Counts a wrong attempt and locks blurts. It plays a reaction to the first placed blurt
		/// and then either scaffolded help or plain retry feedback. If no blurt is placed, it
		/// returns a failed promise without playing anything.
		/// </summary>
		private IPromise PlayWaSequence() {
			ScoreService.AddWrongAttempt();
			WorldController.SetAllBlurtsDraggableEnabled(false);

			IBlurtController placedBlurt = null;
			// Goal states are scanned in order, so the first non-null entry is the blurt in the
			// lowest occupied box.
			foreach (var item in WorldController.GetBlurtPlacedStates()) {
				if (item != null) {
					placedBlurt = item;
					break;
				}
			}
			
			if (placedBlurt == null) {
				return Promise.Failed(new Exception("Cannot playWA sequence when no blurt is placed."));
			}
			
			var steps = new List<Func<IPromise>>() {
				() => PlayIndividualPhoneme(placedBlurt, BlurtExpression.PhonemeJump),
				() => WorldController.MakeDogPlayExpression(DogExpression.DropEars),
				() => All(
					GameAudioService.Play(Settings.BlurtVoKeys.ChorusHuh),
					WorldController.MakeBlurtsPlayExpression(BlurtExpression.Aghast, false, false)
				),
			};
			
			// Deferred so the disappointed expression starts only when its step runs.
			Func<IPromise> getPlacedBlurtExpression = () => placedBlurt.PlayExpression(BlurtExpression.Disappointed);
			
			string segmentedWordVoKey = string.Format(Settings.NarratorVoKeys.WordSegmentedFormat, PlayerDataService.CurrentWord, (_currentTargetGoalIndex + 1).ToString());

			// The count includes the attempt just added. Past the limit, the scaffolded path turns
			// on IsHelpingOnWA, which changes how blurt drops are handled, and marks the round as
			// scaffolded.
			if (ScoreService.AreTooManyWrongAttempts()) {
				LearningAnalyticsService.LogFeedback("DragSoundWithHelpingHand", 2);
				
				_tutorialStrategy.IsHelpingOnWA = true;

				string targetPhoneme = PlayerDataService.CurrentAnswer[_currentTargetGoalIndex];
				string phonemeLongNarrVoKey = string.Format(Settings.NarratorVoKeys.PhonemeFormat, targetPhoneme);
				string targetIndexSoundInWordVoKey = Settings.FeedbackVoKeys.IsTheIndexSoundInWordPromptKeys[_currentTargetGoalIndex];

				var targetBlurt = WorldController.GetBlurtBySound(targetPhoneme);

				steps.AddRange(new List<Func<IPromise>> {	
					() => GameAudioService.Play(Settings.FeedbackVoKeys.UhOhThatsNotRight),
					() => All(
						GameAudioService.Play(Settings.BlurtVoKeys.EmoteOh),
						getPlacedBlurtExpression()
					),
					() => ResetPlacedBlurts(true),
					() => WorldController.PlayGoalVfx(_currentTargetGoalIndexAsArray, GoalBoxVfxType.Pulse),
					() => GameAudioService.Play(Settings.FeedbackVoKeys.Listen),
					() => GameAudioService.Play(segmentedWordVoKey),
					() => GameAudioService.Play(phonemeLongNarrVoKey),
					() => GameAudioService.Play(targetIndexSoundInWordVoKey),
					() => PlayIndividualPhoneme(targetBlurt, BlurtExpression.Attraction),
					() =>{
						// Marks the round end event's scaffolding flag.
						UsedScaffolding = true;
						
						_isBlurtHelpingHandShowing = true;
						PlayBlurtHelpingHandSequence(targetBlurt, _currentTargetGoalIndex);
						WorldController.SetAllBlurtsDraggableEnabled(false);
						
						// Only the target blurt can be dragged, so the scaffolded retry can only
						// use the correct sound.
						targetBlurt.IsDraggableEnabled = true;
						return GameAudioService.Play(Settings.InstructionVoKeys.DragToBox);
					},
					() => {
						SetIdleInteractionsAllowed(true);
						_currentPracticePhase = GameplayPhase.DragBlurt;
						InactivityService.RestartTimer();
						return Promise.Resolved();
					}
				});	
			} else {
				// The user answered incorrectly!
				LearningAnalyticsService.LogFeedback("ListenThenDragSound", 1);
				// The feedback names where the wrongly placed sound belongs. A wrong sound from
				// the third position chooses the third feedback line.
				int placedGoalIndex = ValidityStrategy.GetCorrectIndexForOption(placedBlurt.SoundId);
				string waIndexSoundInWordVoKey = Settings.FeedbackVoKeys.IsTheIndexSoundInWordFeedbackKeys[placedGoalIndex];
				string listenToIndexSoundVoKey = Settings.FeedbackVoKeys.ListenToIndexSoundKeys[_currentTargetGoalIndex];
				string dragIndexWordVoKey = Settings.FeedbackVoKeys.DragIndexSoundKeys[_currentTargetGoalIndex];
				string emphasizedWordVoKey = string.Format(Settings.NarratorVoKeys.WordEmphasizedFormat, PlayerDataService.CurrentWord);
				
				steps.AddRange(new List<Func<IPromise>> {	
					() => GameAudioService.Play(Settings.FeedbackVoKeys.Oops),
					() => PlayIndividualPhoneme(placedBlurt, BlurtExpression.PhonemeJump),
					() => GameAudioService.Play(waIndexSoundInWordVoKey),
					() => All(
						GameAudioService.Play(Settings.BlurtVoKeys.EmoteOh),
						getPlacedBlurtExpression()
					),
					() => ResetPlacedBlurts(true),
					() => WorldController.PlayGoalVfx(_currentTargetGoalIndexAsArray, GoalBoxVfxType.Pulse),
					() => GameAudioService.Play(listenToIndexSoundVoKey),
					() => GameAudioService.Play(emphasizedWordVoKey),
					() => {
						WorldController.MakeBlurtsPlayExpression(BlurtExpression.Attraction, true, true);
						return GameAudioService.Play(dragIndexWordVoKey);
					},
					() => GameAudioService.Play(emphasizedWordVoKey),
					() => GameAudioService.Play(Settings.FeedbackVoKeys.ToTheBox),
					() => WorldController.PlayGoalVfx(_currentTargetGoalIndexAsArray, GoalBoxVfxType.Burst),
					() => {
						WorldController.SetAllBlurtsDraggableEnabled(true);
						SetIdleInteractionsAllowed(true);
						_currentPracticePhase = GameplayPhase.DragBlurt;
						InactivityService.RestartTimer();
						return Promise.Resolved();
					}
				});
			}

			return Sequence(steps);
		}
		
		/// <summary>
		/// Shows the blurt moving to the given goal while the flag is set, and hides the hand
		/// otherwise.
		/// </summary>
		private void PlayBlurtHelpingHandSequence(IBlurtController blurt, int goalIndex) {
			if (_isBlurtHelpingHandShowing) {
				WorldController.HelpMoveBlurtToGoal(blurt, goalIndex);
			} else {
				WorldController.HelpingHand.Hide();
			}
		}

		#endregion

		#region Lifecycle

		/// <summary>
		/// Dispose runs when the object is destroyed.
		/// </summary>
		private void OnDestroy() {
			Dispose();
		}

		public override void Dispose() {
			base.Dispose();

			// The blurt drag handler is unsubscribed after the base dispose.
			WorldController.BlurtDragged -= OnBlurtDragged;
		}

		#endregion
	}
}
