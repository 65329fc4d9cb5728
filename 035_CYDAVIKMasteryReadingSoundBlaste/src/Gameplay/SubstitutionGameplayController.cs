/*
 * Runs a level in which the player pulls a crank, hears three sounds in the answer boxes, drags
 * out the one that does not belong and drags a replacement in, then submits. The combined phoneme
 * string is checked against the expected answer. Control runs from ResetForLevel through
 * StartIntroSequence and StartNextRound to the lever (TryLever). The lever starts
 * SubstitutionCommonIntro, which hands over to the tutorial or to free input. A submit branches
 * into the correct-answer or incorrect-answer sequence, and the cleanup coroutines lead to
 * SharedCaCleanup, which starts the next round or ends the game. The coroutines share WaLevel,
 * RoundNumber, the lever and done-button locks and the per-round target fields, while the
 * inactivity prompts reschedule themselves with growing delays until their kill method stops them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions;
using CYDAVIK.Mastery.Reading.SoundBlaster.Blurts;
using CYDAVIK.Mastery.Reading.SoundBlaster.Boombox;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameData;
using CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay.Actions;
using CYDAVIK.Mastery.Reading.SoundBlaster.PlayerData;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using UnityEngine;
using static CYDAVIK.Mastery.Reading.SoundBlaster.Blurts.BlurtExpression;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay
{
	/// <summary>
	/// Input handlers record analytics for every tap or drag, then act only when the matching lock
	/// flag or the blurt's AcceptingInput allows it. The long coroutines chain into each other
	/// through GameCoroutineService, mostly under Settings.CoreGameCoroutineTag, so Dispose can
	/// stop the whole flow with one call.
	/// </summary>
	internal class SubstitutionGameplayController : GameplayController<DeletionGameplaySettings>
	{
		/// <summary>
		/// Phoneme that sits in the answer at the start of a round and must be replaced. It is read
		/// from CurrentChoices at PlayerDataService.Position in StartNextRound, and the tutorial
		/// and the guided third-failure walkthrough use it to find the blurt.
		/// </summary>
		private string WrongBlurtString = "";
		/// <summary>
		/// Answer-box index (0 to 2) where the replacement must end up. It is set from
		/// PlayerDataService.Position each round, and the guided walkthrough waits until the new
		/// blurt occupies this slot.
		/// </summary>
		private int CorrectSlot = -1;
		/// <summary>
		/// Replacement phoneme, taken from the last entry of CurrentChoices. Example: with choices
		/// of length 4 and Position 1, WrongBlurtString is entry 1, CorrectSlot is 1 and
		/// CorrectBlurtString is entry 3.
		/// </summary>
		private string CorrectBlurtString = "";
		/// <summary>
		/// Count of rounds finished in this level, starting at 0. It is incremented only in
		/// SharedCaCleanup. Zero selects the first-card lines and the tutorial narration, and its
		/// parity decides when the crank and keep-going prompts play.
		/// </summary>
		private int RoundNumber;

		/// <summary>
		/// Starts locked so the crank does nothing until StartNextRound opens it. TryLever locks it
		/// again on the first successful pull.
		/// </summary>
		private bool _leverLocked = true;
		/// <summary>
		/// Starts locked. It is opened only after a round's intro, tutorial or wrong-answer
		/// feedback finishes, and OnSubmitButtonClicked locks it again immediately so one press
		/// cannot submit twice.
		/// </summary>
		private bool _doneButtonLocked = true;

		/// <summary>
		/// Slot the blurt held when its drag began. It is compared with the drop slot to classify
		/// the AnswerChangeEvent.
		/// </summary>
		private int _originSlot;

		/// <summary>
		/// Shared by blurt drags and lever drags. Each DragEnd reports the time since the most
		/// recent DragBegin of either kind, in milliseconds.
		/// </summary>
		private float _dragStartTime;
		/// <summary>
		/// Set in StartNextRound (and again after the intro) and read by SharedCaCleanup to report
		/// round duration in milliseconds.
		/// </summary>
		private float _roundStartTime;

		public bool LeverLocked
		{
			get => _leverLocked;
			private set => _leverLocked = value;
		}

		public bool DoneButtonLocked
		{
			get => _doneButtonLocked;
			private set => _doneButtonLocked = value;
		}

		/// <summary>
		/// Handles the press, drag and release of one blurt. Multi-touch is ignored only for
		/// ClickStart and DragBegin, so a drag already under way keeps updating even if a second
		/// finger lands.
		/// </summary>
		protected override void OnBlurtDragged(object sender, DraggableEventArgs args)
		{
			var blurt = sender as IBlurtController;

			if (blurt == null)
			{
				return;
			}

			switch (args.DragType)
			{
				case DraggableEventArgs.EventType.ClickStart:
				{
					// A second finger cancels the tap entirely, before any analytics are recorded.
					if (Input.touchCount > 1)
					{
						return;
					}

					// The tap is logged before the AcceptingInput check, so taps on inactive
					// blurts still appear in analytics, with the accepting flag recorded as false.
					LearningAnalyticsService.AddAnalyticsEvent(new TapInteractionEvent(args.DragPosition, blurt.ObjectName, blurt.AcceptingInput).SetObjectValue("/" + blurt.Phoneme + "/"));

					if (!blurt.AcceptingInput)
					{
						return;
					}

					blurt.Transform.rotation = Quaternion.identity;
					WorldController.BoomBox.PlayBlurtPhoneme(blurt);
					// A negative delay is passed here. Its meaning lies with
					// RestartInactivitySequence, which is not in this class.
					RestartInactivitySequence(-1f);

					return;
				}

				case DraggableEventArgs.EventType.DragBegin:
				{
					if (Input.touchCount > 1)
					{
						return;
					}

					if (!blurt.AcceptingInput)
					{
						return;
					}

					LearningAnalyticsService.AddAnalyticsEvent(
						new DragBeginInteractionEvent(args.DragPosition, blurt.ObjectName, blurt.AcceptingInput).SetObjectValue("/" + blurt.Phoneme + "/")
					);

					// Both the start time and the origin slot are captured before
					// BlurtDragFunctions runs, because that call releases the blurt's slot in the
					// boom box.
					_dragStartTime = Time.time;

					_originSlot = blurt.SlotOccupied;

					// Frees the slot, detaches the blurt from physics and tweens, and reparents it
					// so it can follow the pointer.
					BlurtDragFunctions(blurt);

					break;
				}

				case DraggableEventArgs.EventType.Drag:
				{
					if (!blurt.AcceptingInput)
					{
						return;
					}

					// BlurtDragFunctions is called on every Drag frame as well as on begin and
					// end. Each call disables physics and the collider, releases the slot and
					// kills tweens again while the blurt follows the pointer.
					BlurtDragFunctions(blurt);

					// The position comes from Input.mousePosition, not from args.DragPosition, and
					// is projected onto the world's default plane.
					WorldController.MoveBlurtToScreenPosProjectedOnDefaultPlane(blurt, Input.mousePosition);

					break;
				}

				case DraggableEventArgs.EventType.DragEnd:
				{
					if (!blurt.AcceptingInput)
					{
						return;
					}

					BlurtDragFunctions(blurt);
					RestartInactivitySequence(-1f);

					// A negative result means no slot was close enough. Indices 0 to 2 are the
					// answer boxes, and anything else is reported to analytics as the shelf.
					var didDropInSlot = WorldController.BoomBox.FindClosestSlot(blurt);

					// The drag start point is rebuilt as DragPosition minus DragDelta. Duration is
					// seconds since _dragStartTime times 1000, so a 0.75 s drag is logged as 750
					// ms.
					LearningAnalyticsService.AddAnalyticsEvent(
						new DragEndInteractionEvent(args.DragPosition, 
							new Vector2(args.DragPosition[0] - args.DragDelta[0], args.DragPosition[1] - args.DragDelta[1]), 
							blurt.ObjectName, (long)((Time.time - _dragStartTime) * 1000.0f))
						.SetDestinationObjectName(didDropInSlot is >= 0 and < 3 ? $"answer_box_{GetAnswerBoxPositionFromInt(didDropInSlot)}" : "shelf")
						.SetDestinationEmpty(didDropInSlot >= 0)
					);

					// The collider was turned off for the drag and is turned back on whether or
					// not the blurt landed in a slot.
					blurt.SetColliderEnabled(true);
					// A miss re-enables physics and plays the jump back to the shelf under the
					// "MSBBlurtJump" coroutine tag.
					if (didDropInSlot < 0)
					{
						blurt.IsRigidBodyEnabled = true;
						GameCoroutineService.Run(blurt.JumpToShelf(), "MSBBlurtJump");
					}

					LearningAnalyticsService.AddAnalyticsEvent(
						new AnswerChangeEvent(GetEventType(_originSlot, didDropInSlot), "/" + blurt.Phoneme + "/", GetSelectedValue()).SetAnswerDropzone(didDropInSlot >= 0 && didDropInSlot < 3 ? $"answer_box_{GetAnswerBoxPositionFromInt(didDropInSlot)}" : "shelf")
					);

					// When any of the three answer boxes is still empty, the current prompt is
					// killed and the "add a sound" prompt is scheduled after 3 s. Filling the last
					// box is handled separately, through the boom box's done-button callback
					// (SubmitButtonSequenceExecutor).
					if (!WorldController.BoomBox.SlotOccupied[0] || !WorldController.BoomBox.SlotOccupied[1] || !WorldController.BoomBox.SlotOccupied[2])
					{
						KillInactivitySequence();
						StartInactivitySequence(AddSoundSequence, 3f, "AddSoundSequence");
					}

					break;
				}
			}
		}

		/// <summary>
		/// Maps answer-box indices to analytics names. Only 0 and 1 are matched explicitly, so any
		/// other value, including out-of-range ones, becomes "right". Callers only pass 0 to 2.
		/// </summary>
		private string GetAnswerBoxPositionFromInt(int position) =>
			position switch
			{
				0 => "left",
				1 => "center",
				_ => "right"
			};
        
		/// <summary>
		/// Prepares a blurt to be carried: physics and collider off, slot released, running DOTween
		/// animations killed, and the blurt reparented to the scene root and taken out of its cubby
		/// state.
		/// </summary>
		private void BlurtDragFunctions(IBlurtController blurt)
		{
			blurt.IsRigidBodyEnabled = false;
			blurt.SetColliderEnabled(false);

			WorldController.BoomBox.ReleaseSlot(blurt);

			blurt.Transform.DOKill();
			blurt.Transform.parent = WorldController.SceneTransform;
			blurt.SetAsCubbyBlurt(false);

			// A blurt whose home slot is 6 is the one that comes out of the hatch. Picking it up
			// closes the hatch.
			if (blurt.HomeSlot == 6)
			{
				WorldController.BoomBox.OpenHatch(false);
			}
		}

		/// <summary>
		/// Validates a press of the green check button, locks input, scores the arrangement and
		/// starts the matching feedback coroutine.
		/// </summary>
		protected override void OnSubmitButtonClicked(object sender, ClickableEventArgs args)
		{
			if (Input.touchCount > 1)
			{
				return;
			}

			LearningAnalyticsService.AddAnalyticsEvent(new TapInteractionEvent((Vector2)Input.mousePosition, "done_button", WorldController.BoomBox.DoneButtonEnabled));

			// A press while locked or while the boom box reports the button disabled only restarts
			// inactivity prompting with zero delay and submits nothing.
			if (DoneButtonLocked || !WorldController.BoomBox.DoneButtonEnabled)
			{
				RestartInactivitySequence(0f);
				return;
			}

			// Everything that could change the answer or resubmit is disabled, and inactivity
			// prompts are killed, before the result is computed.
			DoneButtonLocked = true;
			PlaySound(Settings.SfxKeys.GreenButton);
			WorldController.SetSubmitButtonEnabled(false);
			WorldController.WordCard.EnableClicking(false);
			WorldController.HelpingHand.Hide();

			KillInactivitySequence();

			var correct = false;

			var testString = "";

			// Builds the expected string and the slash-wrapped answers for analytics in one pass.
			// Example: CurrentAnswer ["c","a","t"] gives testString "cat" and tempAnswers
			// ["/c/","/a/","/t/"].
			var tempAnswers = new string[PlayerDataService.CurrentAnswer.Length];
			for (var i = 0; i < PlayerDataService.CurrentAnswer.Length; i++)
			{
				testString += PlayerDataService.CurrentAnswer[i];
				tempAnswers[i] = "/" + PlayerDataService.CurrentAnswer[i] + "/";
			}

			// Correctness is exact string equality with the boom box's combined blurt string, so
			// order and every character must match.
			correct = WorldController.BoomBox.GetBlurtCombinedString() == testString;

			// WaLevel 3 is the guided walkthrough reached after three wrong submissions, so the
			// submit that follows it is tagged as the last attempt.
			var isWaLastEvent = WaLevel == 3;
            
			LearningAnalyticsService.AddAnalyticsEvent(
				new SubmitEvent(correct, isWaLastEvent ? SubmitEvent.EventType.wa_last : SubmitEvent.EventType.wa, GetSelectedValue(false, true), tempAnswers));

			// Blurt input stays off until a feedback branch or the next round turns it back on.
			WorldController.AllowBlurtInput(false);

			GameCoroutineService.Run(correct ? CorrectAnswerSequence() : IncorrectAnswerSequence(), Settings.CoreGameCoroutineTag);
		}

		/// <summary>
		/// Taps on the word card make it wiggle and play the target word's voice clip, keyed as
		/// CardVoFormat plus the word. Locked cards only log the tap.
		/// </summary>
		protected override void OnWordCardClicked(object sender, ClickableEventArgs args)
		{
			if (Input.touchCount > 1)
			{
				return;
			}

			LearningAnalyticsService.AddAnalyticsEvent(
				new TapInteractionEvent((Vector2)Input.mousePosition, "word_card", !WorldController.WordCard.CardLocked).SetObjectValue("")
			);

			if (WorldController.WordCard.CardLocked)
			{
				return;
			}

			WorldController.WordCard.Wiggle();
			RestartInactivitySequence(-1f);

			GameAudioService.Play(Settings.CardVoKeys.CardVoFormat + WorldController.WordCard.CurrentWord);
		}

		/// <summary>
		/// A tap and a drag on the crank both go through TryLever, so either gesture can start the
		/// round.
		/// </summary>
		protected override void OnLeverClicked(object sender, ClickableEventArgs args)
		{
			if (Input.touchCount > 1)
			{
				return;
			}

			LearningAnalyticsService.AddAnalyticsEvent(
				new TapInteractionEvent((Vector2)Input.mousePosition, "crank", !LeverLocked).SetObjectValue("")
			);

			TryLever();
		}
        
		/// <summary>
		/// Taps on the shelf, the cubby and the three answer boxes are only logged, always with the
		/// interactive flag false, and have no gameplay effect.
		/// </summary>
		protected override void OnShelfClicked(object sender, ClickableEventArgs args)
		{
			if (Input.touchCount > 1)
			{
				return;
			}

			LearningAnalyticsService.AddAnalyticsEvent(
				new TapInteractionEvent((Vector2)Input.mousePosition, "shelf", false)
			);
		}
        
		protected override void OnCubbyClicked(object sender, ClickableEventArgs args)
		{
			if (Input.touchCount > 1)
			{
				return;
			}
            
			LearningAnalyticsService.AddAnalyticsEvent(new TapInteractionEvent((Vector2)Input.mousePosition, "cubby", false));
		}

		protected override void OnSlot1Clicked(object sender, ClickableEventArgs args)
		{
			if (Input.touchCount > 1)
			{
				return;
			}
            
			LearningAnalyticsService.AddAnalyticsEvent(new TapInteractionEvent((Vector2)Input.mousePosition, "answer_box_left", false));
		}

		protected override void OnSlot2Clicked(object sender, ClickableEventArgs args)
		{
			if (Input.touchCount > 1)
			{
				return;
			}
            
			LearningAnalyticsService.AddAnalyticsEvent(new TapInteractionEvent((Vector2)Input.mousePosition, "answer_box_center", false));
		}

		protected override void OnSlot3Clicked(object sender, ClickableEventArgs args)
		{
			if (Input.touchCount > 1)
			{
				return;
			}
            
			LearningAnalyticsService.AddAnalyticsEvent(new TapInteractionEvent((Vector2)Input.mousePosition, "answer_box_right", false));
		}

		/// <summary>
		/// Lever drags log begin and end for analytics. Only DragBegin can pull the lever, and
		/// DragEnd is logged even for multi-touch.
		/// </summary>
		protected override void OnLeverDragged(object sender, DraggableEventArgs args)
		{
			switch (args.DragType)
			{
				case DraggableEventArgs.EventType.DragBegin:
				{
					if (Input.touchCount > 1)
					{
						return;
					}

					LearningAnalyticsService.AddAnalyticsEvent(
						new DragBeginInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), "crank", !LeverLocked).SetObjectValue("")
					);

					_dragStartTime = Time.time;

					TryLever();

					break;
				}

				case DraggableEventArgs.EventType.DragEnd:
				{
					LearningAnalyticsService.AddAnalyticsEvent(
						new DragEndInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), 
							new Vector2(args.DragPosition[0] - args.DragDelta[0], args.DragPosition[1] - args.DragDelta[1]), 
							"crank", (long)((Time.time - _dragStartTime) * 1000.0f))
					);

					break;
				}
			}
		}

		/// <summary>
		/// Pulls the crank once per round. The lock is set before anything else so a click and a
		/// drag arriving together cannot start the intro twice. A pull while locked only restarts
		/// inactivity prompting with zero delay.
		/// </summary>
		private void TryLever()
		{
			if (LeverLocked)
			{
				RestartInactivitySequence(0f);
				return;
			}

			LeverLocked = true;

			WorldController.BoomBox.PullLever();

			GameCoroutineService.Run(SubstitutionCommonIntro(), Settings.CoreGameCoroutineTag);
            
			// The crank prompts may still be playing from StartNextRound or the previous round's
			// cleanup, so they are stopped when the crank is pulled.
			GameAudioService.Stop(WorldController.Settings.NarratorVoKeys.ToGetStartedPullTheCrank, false);
			GameAudioService.Stop(WorldController.Settings.NarratorVoKeys.KeepGoing, false);
			KillInactivitySequence();
			WorldController.HelpingHand.Hide();
		}

		/// <summary>
		/// Returns the audio promise so callers such as AddSoundSequence can poll its state.
		/// </summary>
		private IPromise PlaySound(string soundToPlay) => GameAudioService.Play(soundToPlay);
        
		/// <summary>
		/// Prepares the level and then returns an already resolved promise. The intro keeps running
		/// as a coroutine after this method returns.
		/// </summary>
		protected override IPromise ResetForLevel()
		{
			base.ResetForLevel();

			// The score service is resolved from the container here on every level reset, before
			// it is reset.
			ScoreService = Container.Resolve<IScoreService>();
            
			ScoreService.ResetForLevel();

			PlayerDataService.ResetForLevel();

			//Reset World
			WorldController.Settings = Settings;
        
			WorldController.BoomBox.SetupDomeBlurts();
			// The boom box calls this delegate when its done button becomes active or inactive.
			// This is how the submit-button prompt replaces the add-sound prompt once all boxes
			// are filled.
			WorldController.BoomBox.DoneButtonActiveFunction = SubmitButtonSequenceExecutor;
        
			WorldController.SoundSheet.LocateSoundCardTransforms();

			WorldController.BoomBox.SetDomeBlurtsToSleep();

			GameCoroutineService.Run(StartIntroSequence(), Settings.CoreGameCoroutineTag);

			return Promise.Resolved();
		}

		/// <summary>
		/// Timed level opening: 0.5 s, then the boom box starts its intro blurts, 1.5 s later the
		/// entrance sound plays, and after another 4.5 s the first round starts. That is 6.5 s in
		/// total before StartNextRound.
		/// </summary>
		private IEnumerator<float> StartIntroSequence()
		{
			yield return GameCoroutineService.WaitForSeconds(0.5f);

			WorldController.BoomBox.RoundStart();
			WorldController.BoomBox.SetButtonEnabled(false);

			WorldController.BoomBox.StartIntroBlurts();

			yield return GameCoroutineService.WaitForSeconds(1.5f);

			GameAudioService.Play(Settings.SfxKeys.Entrance);

			yield return GameCoroutineService.WaitForSeconds(4.5f);

			GameCoroutineService.Run(WorldController.BoomBox.DisableIntroBlurts());

			GameCoroutineService.Run(StartNextRound(), Settings.CoreGameCoroutineTag);
			_roundStartTime = Time.time;
		}

		/// <summary>
		/// Advances the player data to the next round and captures its target, then either plays
		/// the bonus-card sequence or opens the crank for a normal round.
		/// </summary>
		private IEnumerator<float> StartNextRound()
		{
			_roundStartTime = Time.time;
			ScoreService.ResetForRound();

			// TryProceedToNextRound must run before the Position and CurrentChoices reads below,
			// so the wrong, correct and slot fields describe the new round.
			PlayerDataService.TryProceedToNextRound();
			PlayerDataService.ResetForRound();
            

			WrongBlurtString = PlayerDataService.CurrentChoices[PlayerDataService.Position];
			CorrectSlot = PlayerDataService.Position;
			CorrectBlurtString = PlayerDataService.CurrentChoices[^1];
            
			// Each round start gets a fresh GUID. Tutorial rounds are labelled separately from
			// gameplay rounds.
			var roundStartEvent = new RoundStartEvent(PlayerDataService.IsTutorialRound ? "tutorial_round" : "gameplay_round", Guid.NewGuid().ToString(), RoundNumber);
			roundStartEvent.SetTargetValue(PlayerDataService.CurrentAnswerWithSlashes);
			roundStartEvent.SetPossibleChoices(PlayerDataService.CurrentChoicesWithSlashes);
			roundStartEvent.AddField("target_word", PlayerDataService.CurrentCorrectWord);

			LearningAnalyticsService.AddAnalyticsEvent(roundStartEvent);

			// Bonus rounds skip the crank entirely. LeverLocked is left as it was, and only the
			// else branch unlocks it.
			if (PlayerDataService.CurrentWordActionType == GameplayActionType.bonus_card)
			{
				GameCoroutineService.Run(RepeatGoalsLevelBonusSequence(), Settings.CoreGameCoroutineTag);
			}
			else
			{
				WorldController.HelpingHand.Show(WorldController.BoomBox.HelpingHandLeverDummy.position, true);

				// The first round in the player data plays the spoken crank instruction
				// immediately. Later rounds repeat the crank prompt only when RoundNumber is even,
				// after 4 s of inactivity.
				if (PlayerDataService.CurrentRoundIndex == 0)
				{
					GameAudioService.Play(Settings.NarratorVoKeys.ToGetStartedPullTheCrank);
				}
				else if (RoundNumber % 2 == 0)
				{
					StartInactivitySequence(PullTheCrankPrompt, 4f, "PullTheCrankCoRoutine");
				}

				WorldController.HelpingHand.Show(WorldController.BoomBox.HelpingHandLeverDummy.position, true);

				// Opening the lever and locking the done button mark the round as waiting for the
				// crank.
				LeverLocked = false;
				DoneButtonLocked = true;
			}

			yield return 0;
		}

		/// <summary>
		/// Plays the shared round opening after the crank is pulled: the dome shuffles, new blurts
		/// roll into the answer boxes, each sound is played in order, and the blurts sing the
		/// starting word as a chorus. Then control goes to the tutorial or to free play.
		/// </summary>
		private IEnumerator<float> SubstitutionCommonIntro()
		{
			WorldController.BoomBox.EnableDomeLights();

			yield return GameCoroutineService.WaitForSeconds(0.5f);

			WorldController.BoomBox.SetDomeBlurtsToIdle();

			yield return GameCoroutineService.WaitForSeconds(1f);

			WorldController.BoomBox.Shuffle();
			PlaySound(Settings.SfxKeys.ShuffleBlurts);

			WorldController.BoomBox.SetButtonEnabled(false);
			PlaySound(Settings.SfxKeys.Rolling);

			yield return GameCoroutineService.WaitForSeconds(4f);

			WorldController.BoomBox.SetDomeBlurtsToSleep();

			// New blurts are taken from the dome and given their phonemes before the word card
			// shows the target word.
			WorldController.GrabNewBlurtsFromDome();

			WorldController.BoomBox.ResetBlurtPositions();

			WorldController.SetBlurtPhonemes();

			WorldController.WordCard.SetCardText(PlayerDataService.CurrentCorrectWord);

			WorldController.BoomBox.OpenMainDoor();
			WorldController.BoomBox.OpenTray();

			PlaySound(WorldController.Settings.SfxKeys.BlurtRoll);
			for (int i = 0; i < 3; i++)
			{
				var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
				if (blurt != null)
				{
					blurt.RoundEntry();
				}
			}

			yield return GameCoroutineService.WaitForSeconds(2.5f);

			// Each occupied answer box is played left to right with its light on for 1 s, so three
			// filled boxes take 3 s.
			for (var i = 0; i < 3; i++)
			{
				if (WorldController.BoomBox.GetBlurtInSlot(i) != null)
				{
					WorldController.BoomBox.PlayBlurtPhoneme(i, false);
					WorldController.BoomBox.EnableBoxLight(i);
                    
					yield return GameCoroutineService.WaitForSeconds(1f);
					WorldController.BoomBox.DisableBoxLight(i);
				}
			}

			for (int i = 0; i < 3; i++)
			{
				var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
				if (blurt != null)
				{
					blurt.PlayLinkAnimation();
				}
			}

			yield return GameCoroutineService.WaitForSeconds(1.25f);
			WorldController.BoomBox.EnableAllBoxLights();

			for (int i = 0; i < 3; i++)
			{
				var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
				if (blurt != null)
				{
					// The phoneme is overwritten with "a" while the jump expression plays during
					// the chorus. SetBlurtPhonemes is called again below so the blurts are given
					// their phonemes anew before input opens.
					blurt.Phoneme = "a";
					blurt.PlayExpression(PhonemeJump);
				}
			}

			// The chorus key is BlurtChorusKeys.NonsenseFormat plus the current nonsense word. The
			// wait lasts until that sound finishes, plus 1.75 s.
			yield return WorldController.WaitUntilSoundDone(Settings.BlurtChorusKeys.NonsenseFormat + PlayerDataService.CurrentNonsenseWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.75f));

			WorldController.SetBlurtPhonemes();
			for (int i = 0; i < 3; i++)
			{
				var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
				if (blurt != null)
				{
					blurt.PlayLinkAnimation(false);
				}
			}

			WorldController.BoomBox.DisableAllBoxLights();

			// The tutorial action type runs the scripted tutorial, and the substitute type opens
			// the hatch and free input. Any other action type reaches neither branch, so no input
			// is enabled here.
			if (PlayerDataService.CurrentWordActionType == GameplayActionType.tutorial_substitute)
			{
				GameCoroutineService.Run(TutorialSequence(), Settings.CoreGameCoroutineTag);
			}
			else if (PlayerDataService.CurrentWordActionType == GameplayActionType.substitute)
			{
				WorldController.WordCard.CardUp(false);
				WorldController.BoomBox.OpenHatch(true);

				yield return GameCoroutineService.WaitForSeconds(0.5f);

				WorldController.AllowBlurtInput();
				WorldController.WordCard.EnableClicking(true);
				DoneButtonLocked = false;

				// The first "which sound do you need to change" prompt starts with zero delay.
				StartInactivitySequence(Wa0Sequence, 0f, "WA0Sequence");
			}
		}

		/// <summary>
		/// Scripted first-round tutorial. Narration walks the player through removing the wrong
		/// sound and adding the hatch blurt. Only the named blurt is draggable at each step, and
		/// the coroutine polls every frame until it reaches the required slot.
		/// </summary>
		private IEnumerator<float> TutorialSequence()
		{
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.ThisTimeWereGoingToTakeASoundOut);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(3.25f));

			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.ThenAddANewSoundIntoTheBox);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2.5f));

			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.ToMakeThisNewWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.25f));
            
			//Show target word
			WorldController.WordCard.CardUp(false);
			yield return GameCoroutineService.WaitForSeconds(1f);
			WorldController.WordCard.Wiggle();
			yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));

			//CALLOUT: which sound doesn't belong in the word

			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.WhichSoundDoesNotBelongInTheWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(3f));

			// Wiggle word card
			WorldController.WordCard.Wiggle();
			yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
            
			//Wait a beat
			yield return GameCoroutineService.WaitForSeconds(1f);

			//Loop through each box and play the sounds while lighting up
			var wrongBlurtSlot = WorldController.BoomBox.GetBlurtByPhoneme(WrongBlurtString).SlotOccupied;

			for (var i = 0; i <= wrongBlurtSlot; i++)
			{
				WorldController.BoomBox.EnableBoxLight(i);
				WorldController.BoomBox.PlayBlurtPhoneme(i, false);

				yield return GameCoroutineService.WaitForSeconds(1f);

				WorldController.BoomBox.DisableBoxLight(i);
			}

			yield return GameCoroutineService.WaitForSeconds(0.5f);
			WorldController.BoomBox.DisableBoxLight(wrongBlurtSlot);

			//There it is
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.ThereItIs);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));

			//Drag it out of the box
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.DragItOutOfTheBox);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));
            
			//Drag sound sequence
			GameCoroutineService.Run(TutorialDragInactivitySequence(10f), "TutorialDrag");

			{
				//Move the e sound on top of "out of the box"
				var blurtToMove = WorldController.BoomBox.GetBlurtInSlot(2);
				WorldController.HelpingHand.TweenFromTo(blurtToMove.CenterPosition, WorldController.BoomBox.BlurtSlots[4].position, 0.5f, true);

				WorldController.AllowSpecificBlurtInput(true, blurtToMove);

				// Any slot index of 3 or more counts as out of the box, so the loop ends when the
				// blurt lands outside the three answer boxes.
				while (blurtToMove.SlotOccupied < 3)
				{
					yield return 0;
				}

				KillInactivitySequence();
				WorldController.HelpingHand.Hide();
				WorldController.AllowSpecificBlurtInput(false, blurtToMove);
				// Every line the drag prompt could be playing is stopped before "That's right" so
				// the narration does not overlap.
				GameAudioService.Stop(Settings.NarratorVoKeys.DragTheSoundThatDoesNotBelongInTheWord, false);
				GameAudioService.Stop(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord, false);
				GameAudioService.Stop(Settings.NarratorVoKeys.OutOfTheBox, false);
				GameAudioService.Stop(Settings.NarratorVoKeys.DragItOutOfTheBox, false);

				GameCoroutineService.KillAll("TutorialDrag");

				yield return GameCoroutineService.WaitForSeconds(1f);
                
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.ThatsRight);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.25f));
                
				WorldController.BoomBox.PlayBlurtPhoneme(blurtToMove.SlotOccupied, false);
			}

			yield return GameCoroutineService.WaitForSeconds(1.25f);

			//IS NOT A SOUND IN THE WORD
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.IsNotASoundInTheWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2.5f));

			//Wiggle
			WorldController.WordCard.Wiggle();
			yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));
            
			WorldController.BoomBox.OpenHatch(true);

			yield return GameCoroutineService.WaitForSeconds(1.75f);

			// Slot 6 holds the blurt revealed by opening the hatch. It becomes the replacement in
			// this tutorial.
			var blurt = WorldController.BoomBox.GetBlurtInSlot(6);

			WorldController.BoomBox.PlayBlurtPhoneme(blurt.SlotOccupied, false);

			yield return GameCoroutineService.WaitForSeconds(1.25f);

			//NOW ADD A SOUND TO THE BOX TO MAKE THE WORD
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.NowAddASoundToTheBoxToMakeTheWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(4f));


			//Wiggle
			WorldController.WordCard.Wiggle();
			yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));


			//Drag the new blurt into the box
			var dragBlurt = WorldController.BoomBox.GetBlurtInSlot(6);
			WorldController.HelpingHand.TweenFromTo(dragBlurt.CenterPosition, WorldController.BoomBox.BlurtSlots[2].position, 0.5f, true);

			WorldController.AllowSpecificBlurtInput(true, dragBlurt);

			// The tutorial requires the new blurt exactly in answer slot 2, the slot emptied
			// above. Other slots keep the loop waiting.
			while (dragBlurt.SlotOccupied != 2)
			{
				yield return 0;
			}

			KillInactivitySequence();
			WorldController.AllowSpecificBlurtInput(false, dragBlurt);
			WorldController.HelpingHand.Hide();
			WorldController.BoomBox.OpenHatch(false);

			WorldController.BoomBox.SetButtonEnabled(false);

			yield return GameCoroutineService.WaitForSeconds(1.25f);

			//THAT'S RIGHT.
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.ThatsRight);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));

			//TAP THE GREEN CHECK MARK TO MAKE THE WORD
			WorldController.BoomBox.SetButtonEnabled();

			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.TapTheCheckmarkButton);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.25f));
			WorldController.BoomBox.SetButtonEnabled();
			WorldController.HelpingHand.Show(WorldController.BoomBox.HelpingHandCheckMarkDummy.position, true);

			// The tutorial opens the done button and the submit button only after the final
			// narration, so the first submit goes through the normal OnSubmitButtonClicked path.
			DoneButtonLocked = false;
			WorldController.SetSubmitButtonEnabled();
		}

		/// <summary>
		/// Tutorial drag prompt that reschedules itself through GetNewStartDelay under the
		/// "TutorialDrag" tag. Starting from 10 s, the waits go 10, 20, 30, 30, and so on until
		/// TutorialSequence kills the tag.
		/// </summary>
		private IEnumerator<float> TutorialDragInactivitySequence(float startDelay)
		{
			yield return GameCoroutineService.WaitForSeconds(startDelay);

			// An inactivity prompt event is logged only when the prompt followed a real wait, with
			// the elapsed time measured from CurrentDelay in milliseconds.
			if (startDelay > 0.0f)
			{
				LearningAnalyticsService.AddAnalyticsEvent(new InactivityPromptEvent($"IP_{Settings.NarratorVoKeys.DragTheSoundThatDoesNotBelongInTheWord}",
					(long)((Time.time - CurrentDelay) * 1000.0f)
				));
			}

			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.DragTheSoundThatDoesNotBelongInTheWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(3f));

			WorldController.WordCard.Wiggle();
			yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));

			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.OutOfTheBox);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));

			GameCoroutineService.Run(TutorialDragInactivitySequence(GetNewStartDelay(startDelay)), "TutorialDrag");
		}

		/// <summary>
		/// Plays the success sequence. Only a first-try success (WaLevel 0) gets the full
		/// celebration and earns the word card. A correct answer after wrong attempts goes to
		/// ForcedCaCleanup, which reports the round as not passed.
		/// </summary>
		private IEnumerator<float> CorrectAnswerSequence()
		{
			KillInactivitySequence();

			var solvedPayload = new SoundBlasterAttemptDataPayload
			{
				SelectedPhonemes = WorldController.BoomBox.GetAllBlurtStrings(false)
			};
			ScoreService.AddAnswered(solvedPayload);

			// Random.Range with integer bounds excludes the upper bound, so this is 0 or 1. The
			// same value is given to every blurt and to the word card so their exit transitions
			// match.
			var transitionVariation = Mathf.RoundToInt(UnityEngine.Random.Range(0, 2));

			yield return GameCoroutineService.WaitForSeconds(0.5f);

			for (var i = 0; i < 3; i++)
			{
				if (WorldController.BoomBox.GetBlurtInSlot(i) != null)
				{
					WorldController.BoomBox.PlayBlurtPhoneme(i, false);
					WorldController.BoomBox.EnableBoxLight(i);
                    
					yield return GameCoroutineService.WaitForSeconds(0.8f);

					WorldController.BoomBox.DisableBoxLight(i);
				}
			}

			yield return GameCoroutineService.WaitForSeconds(0.5f);

			for (int i = 0; i < 3; i++)
			{
				var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
				if (blurt != null)
				{
					blurt.PlayLinkAnimation();
				}
			}

			// Only on a first-try success do the blurts in slots 3 to 5 (outside the answer boxes)
			// hop off during the link animation.
			if (WaLevel == 0)
			{
				for (int i = 3; i < 6; i++)
				{
					var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
					if (blurt != null)
					{
						blurt.PlayWAHopOff(false, true);
					}
				}
			}
			

			yield return GameCoroutineService.WaitForSeconds(1.25f);

			// CHORUS OF WORD
			PlaySound(Settings.BlurtChorusKeys.WordFormat + PlayerDataService.CurrentCorrectWord);
			for (int i = 0; i < 3; i++)
			{
				var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
				if (blurt != null)
				{
					blurt.Phoneme = "a";
					blurt.PlayExpression(PhonemeJump);
					WorldController.BoomBox.EnableBoxLight(i);
				}
			}

			yield return GameCoroutineService.WaitForSeconds(1.75f);

			for (var i = 0; i < 3; i++)
			{
				if (WorldController.BoomBox.GetBlurtInSlot(i) != null)
				{
					WorldController.BoomBox.DisableBoxLight(i);
				}
			}

			yield return GameCoroutineService.WaitForSeconds(1f);

			if (WaLevel == 0)
			{
				//YOU GOT IT RIGHT
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.HitIt);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));

				//Celebrate
				for (int i = 0; i < 3; i++)
				{
					var blurtController = WorldController.BoomBox.GetBlurtInSlot(i);
					if (blurtController != null)
					{
						blurtController.PlayExpression(Celebration);
					}
				}

				GameAudioService.Play(Settings.CardSfxKeys.CardSfxFormat + PlayerDataService.CurrentCorrectWord);
				WorldController.WordCard.CardShowText();

				// Playspeakers returns the vibration duration. A separate coroutine turns the
				// speakers off after it, while this sequence continues with its own 3.5 s wait.
				var vibrationDuration = WorldController.BoomBox.Playspeakers(true);

				GameCoroutineService.Run(StopSpeakersAfterDelay(vibrationDuration));

				yield return GameCoroutineService.WaitForSeconds(3.5f);

				WorldController.BoomBox.StopVibrate();

				WorldController.SoundSheet.EarnWordCard(PlayerDataService.CurrentCorrectWord);
				for (int i = 0; i < 3; i++)
				{
					var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
					if (blurt != null)
					{
						blurt.TransitionVariation = transitionVariation;
						blurt.Transition();
					}
				}

				yield return GameCoroutineService.WaitForSeconds(1.6f);

				WorldController.WordCard.CardTransition(transitionVariation);
                
				var blurtsAlreadyHidden = false;
				// RoundNumber 0 gets the "first word card" line and the fixed congratulation at
				// index 3, so Congrats needs at least four entries. Later rounds pick a random
				// congratulation.
				if (RoundNumber != 0)
				{
					//YOU'VE EARNED THIS WORD CARD...
					yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.YouveEarnedThisWordCard);
					yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));

					WorldController.BoomBox.OpenMainDoor(false);
					WorldController.BoomBox.OpenTray(false);
                    
					GameAudioService.Play(Settings.SfxKeys.ExitCorrect);

					PlaySound(Settings.NarratorVoKeys.Congrats[UnityEngine.Random.Range(0, Settings.NarratorVoKeys.Congrats.Length)]);

					yield return GameCoroutineService.WaitForSeconds(2.5f);
				}
				else
				{
					//FIRST WORD CARD
					yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.YouveEarnedYourFirstWordCard);
					yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));

					WorldController.BoomBox.OpenMainDoor(false);
					WorldController.BoomBox.OpenTray(false);

					GameAudioService.Play(Settings.SfxKeys.ExitCorrect);

					PlaySound(Settings.NarratorVoKeys.Congrats[3]);

					yield return GameCoroutineService.WaitForSeconds(2.5f);

					// After the tutorial round, the blurts are put away here before the
					// sound-sheet practice tutorial, and blurtsAlreadyHidden makes AfterCaCleanup
					// skip doing it again.
					if (PlayerDataService.CurrentWordActionType == GameplayActionType.tutorial_substitute)
					{
						//Sound Card Sequence
						WorldController.BoomBox.FreeUpSlotsAndBlurts();
						WorldController.SetupDefaultBlurts();
						WorldController.BoomBox.ResetBlurtPositions(true, true);
						WorldController.WordCard.Reset();
						blurtsAlreadyHidden = true;

						// One frame passes after the blurt reset before the link animations are
						// turned off on slots 0 to 6.
						yield return 0;

						for (int i = 0; i < 7; i++)
						{
							var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
							if (blurt != null)
							{
								blurt.PlayLinkAnimation(false);
							}
						}

						yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.SoundSheet.PracticeTutorialSequence(),
							Settings.CoreGameCoroutineTag));
					}
				}

				GameCoroutineService.Run(AfterCaCleanup(blurtsAlreadyHidden), Settings.CoreGameCoroutineTag);
			}
			else
			{
				GameCoroutineService.Run(ForcedCaCleanup(), Settings.CoreGameCoroutineTag);
			}
		}

		private IEnumerator<float> StopSpeakersAfterDelay(float timeToWait)
		{
			yield return GameCoroutineService.WaitForSeconds(timeToWait);

			WorldController.BoomBox.Playspeakers(false);
		}

		/// <summary>
		/// Records the failed attempt, raises WaLevel and plays feedback that grows more guided
		/// each time. Level 1 re-prompts, level 2 replays the starting sounds, and level 3 walks
		/// the player through the exact drags. Other values only run the idle reset at the end.
		/// </summary>
		private IEnumerator<float> IncorrectAnswerSequence()
		{
			ScoreService.AddWrongAttempt();
			// WaLevel is raised before the branch below, so the first wrong submit runs the
			// WaLevel 1 feedback.
			WaLevel++;
			var solvedPayload = new SoundBlasterAttemptDataPayload
			{
				SelectedPhonemes = WorldController.BoomBox.GetAllBlurtStrings(false)
			};
			ScoreService.AddAnswered(solvedPayload);

			yield return GameCoroutineService.WaitForSeconds(0.5f);
            
			for (var i = 0; i < 3; i++)
			{
				if (WorldController.BoomBox.GetBlurtInSlot(i) != null)
				{
					//Loop through each box and launch the sounds sequentially while lighting up
					WorldController.BoomBox.PlayBlurtPhoneme(i, false);
					WorldController.BoomBox.EnableBoxLight(i);
					yield return GameCoroutineService.WaitForSeconds(1f);
					WorldController.BoomBox.DisableBoxLight(i);
				}
			}

			WorldController.BoomBox.Playspeakers(true, false);

			yield return GameCoroutineService.WaitForSeconds(1f);

			WorldController.BoomBox.Playspeakers(false);

			PlaySound(Settings.BlurtEmoteKeys.Gasp);

			// The gasp is played once while every blurt turns aghast in shuffled order, 0.15 s
			// apart.
			foreach (var blurtController in WorldController.BoomBox.GetAllBlurtsShuffle())
			{
				blurtController.PlayExpression(Aghast);
				yield return GameCoroutineService.WaitForSeconds(0.15f);
			}

			yield return GameCoroutineService.WaitForSeconds(0.5f);

			if (WaLevel == 1)
			{
				LearningAnalyticsService.AddAnalyticsEvent(new FeedbackEvent($"WAF_{Settings.NarratorVoKeys.ThoseSoundsDontMakeTheWord}", WaLevel));

				//THOSE SOUNDS DON'T MAKE THE WORD
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.ThoseSoundsDontMakeTheWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));

				WorldController.WordCard.Wiggle();
				yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));

				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.TryAgain);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.5f));

				// Before the blurts are sent home, each default blurt that has left its home slot
				// jumps. Index 3 is skipped while it sits outside the answer boxes, and blurts
				// already at home are skipped.
				for (int i = 0; i < WorldController.GetDefaultBlurtsArray.Length; i++)
				{
					var blurt = WorldController.GetDefaultBlurtsArray[i];
					if (blurt != null)
					{
						//don't play the "e" if it's hidden
						if (i == 3 && blurt.SlotOccupied > 2)
						{
							continue;
						}
						
						//don't replay the animation if that blurt is already out of the box
						if (blurt.SlotOccupied == blurt.HomeSlot)
						{
							continue;
						}
						
						blurt.PlayExpression(PhonemeJump);
					}
				}
				yield return GameCoroutineService.WaitForSeconds(0.4f);

				// The reset uses a 0.02 s step, and the coroutine waits for it so input reopens
				// only once every blurt is home.
				yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.ResetBlurtsBackToHome(0.02f),
					Settings.CoreGameCoroutineTag));

				WorldController.AllowBlurtInput();
				WorldController.WordCard.EnableClicking(true);
				DoneButtonLocked = false;

				// After the first wrong answer, the same prompt loop as the start of the round is
				// restarted with zero delay.
				StartInactivitySequence(Wa0Sequence, 0f, "WA0Sequence");

			}
			else if (WaLevel == 2)
			{
				LearningAnalyticsService.AddAnalyticsEvent(new FeedbackEvent($"WAF_{Settings.NarratorVoKeys.TheSoundsWeStartedWithWere}", WaLevel));

				for (int i = 0; i < WorldController.GetDefaultBlurtsArray.Length; i++)
				{
					var blurt = WorldController.GetDefaultBlurtsArray[i];
					if (blurt != null)
					{
						//don't play the "e" if it's hidden
						if (i == 3 && blurt.SlotOccupied > 2)
						{
							continue;
						}
						
						//don't replay the animation if that blurt is already out of the box
						if (blurt.SlotOccupied == blurt.HomeSlot)
						{
							continue;
						}
						
						blurt.PlayExpression(PhonemeJump);
					}
				}
				yield return GameCoroutineService.WaitForSeconds(0.4f);

				yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.ResetBlurtsBackToHome(0.02f),
					Settings.CoreGameCoroutineTag));

				// After the reset, the narration replays the sounds now in the three answer boxes,
				// which are the round's starting sounds.
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.TheSoundsWeStartedWithWere);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));

				for (var i = 0; i < 3; i++)
				{
					if (WorldController.BoomBox.GetBlurtInSlot(i) != null)
					{
						//Loop up the blurts slowly
						WorldController.BoomBox.PlayBlurtPhoneme(i, false);
						WorldController.BoomBox.EnableBoxLight(i);
						yield return GameCoroutineService.WaitForSeconds(1f);
						WorldController.BoomBox.DisableBoxLight(i);
					}
				}

				// The second wrong answer switches to the emphasized prompt loop before input
				// reopens.
				StartInactivitySequence(Wa2SubmitSequence, 0f, "WA2SubmitSequence");

				WorldController.AllowBlurtInput();
				WorldController.WordCard.EnableClicking(true);
				DoneButtonLocked = false;
			}
			else if (WaLevel == 3)
			{
				LearningAnalyticsService.AddAnalyticsEvent(new FeedbackEvent($"WAF_{Settings.NarratorVoKeys.UhOh}", WaLevel));

				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.UhOh);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));

				PlaySound(Settings.BlurtEmoteKeys.Awww);

				// The disappointed expression is played on slots 0 to 5, the answer boxes and the
				// three slots after them.
				for (int i = 0; i < 6; i++)
				{
					var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
					if (blurt != null)
					{
						blurt.PlayExpression(Disappointed);
					}
				}

				yield return GameCoroutineService.WaitForSeconds(1.5f);
				for (int i = 0; i < WorldController.GetDefaultBlurtsArray.Length; i++)
				{
					var blurt = WorldController.GetDefaultBlurtsArray[i];
					if (blurt != null)
					{
						//don't play the "e" if it's hidden
						if (i == 3 && blurt.SlotOccupied > 2)
						{
							continue;
						}
						
						//don't replay the animation if that blurt is already out of the box
						if (blurt.SlotOccupied == blurt.HomeSlot)
						{
							continue;
						}
						
						blurt.PlayExpression(PhonemeJump);
					}
				}
				yield return GameCoroutineService.WaitForSeconds(0.4f);

				yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.ResetBlurtsBackToHome(0.02f),
					Settings.CoreGameCoroutineTag));

				//HERE ARE THE SOUNDS IN THE WORD
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.HereAreTheSoundsInTheWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2.5f));

				WorldController.WordCard.Wiggle();
				yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));

				//Loop up the blurts slowly
				for (var i = 0; i < 3; i++)
				{
					var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
					if (blurt != null)
					{
						// Only the sounds that belong are played here. The wrong sound is played
						// separately after the "but the" narration.
						if (blurt.Phoneme != WrongBlurtString)
						{
							WorldController.BoomBox.PlayBlurtPhoneme(i, false);
							blurt.PlayExpression(PhonemeJump);
							WorldController.BoomBox.EnableBoxLight(i);
							yield return GameCoroutineService.WaitForSeconds(1f);
							WorldController.BoomBox.DisableBoxLight(i);
						}
					}
				}

				yield return GameCoroutineService.WaitForSeconds(0.5f);
				//BUT THE
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.ButThe);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.25f));

				//bleep
				var wrongBlurt = WorldController.BoomBox.GetBlurtByPhoneme(WrongBlurtString);
				// The wrong blurt is looked up by phoneme, and if none is found the blurt in the
				// target slot is used, so the later animation and drag steps have a blurt to act
				// on.
				if (wrongBlurt != null)
				{
					WorldController.BoomBox.PlayBlurtPhoneme(wrongBlurt.SlotOccupied, false);
					wrongBlurt.PlayExpression(PhonemeJump);
					WorldController.BoomBox.EnableBoxLight(wrongBlurt.SlotOccupied);
					yield return GameCoroutineService.WaitForSeconds(1f);
					WorldController.BoomBox.DisableBoxLight(wrongBlurt.SlotOccupied);
				}
				else
				{
					Debug.Log("Couldnt find the blurt with the phoneme " + WrongBlurtString);
					// CorrectSlot is the answer slot that holds the sound to be replaced.
					wrongBlurt = WorldController.BoomBox.GetBlurtInSlot(CorrectSlot);
				}

				//ISN'T A SOUND IN THE
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.IsNotASoundInTheWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2.5f));

				//WORD
				WorldController.WordCard.Wiggle();
				yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));

				wrongBlurt.PlayExpression(Aghast);

				yield return GameCoroutineService.WaitForSeconds(1f);

				//DRAG THIS SOUND OUT OF THE BOX
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.DragThisSoundOutOfTheBox);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));

				WorldController.HelpingHand.TweenFromTo(wrongBlurt.CenterPosition, WorldController.BoomBox.BlurtSlots[4].position, 0.5f, true);
                
				WorldController.AllowSpecificBlurtInput(true, wrongBlurt);

				// As in the tutorial, any slot of 3 or more counts as the wrong blurt being out of
				// the box.
				while (wrongBlurt.SlotOccupied < 3)
				{
					yield return 0;
				}

				WorldController.HelpingHand.Hide();
				WorldController.AllowSpecificBlurtInput(false, wrongBlurt);

				KillInactivitySequence();

				//NOW ADD A SOUND TO THE BOX TO MAKE THE WORD
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.NowAddASoundToTheBoxToMakeTheWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(4f));

				WorldController.WordCard.Wiggle();
				yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));

				// The replacement is found by CorrectBlurtString and must be dropped exactly into
				// CorrectSlot before the done button reopens. The submit that follows has WaLevel
				// 3 and is tagged as the last attempt.
				var dragBlurt = WorldController.BoomBox.GetBlurtByPhoneme(CorrectBlurtString);

				WorldController.HelpingHand.TweenFromTo(dragBlurt.CenterPosition, WorldController.BoomBox.BlurtSlots[CorrectSlot].position, 0.5f, true);

				WorldController.AllowSpecificBlurtInput(true, dragBlurt);

				while (dragBlurt.SlotOccupied != CorrectSlot)
				{
					yield return 0;
				}

				KillInactivitySequence();

				WorldController.AllowSpecificBlurtInput(false, dragBlurt);
				WorldController.HelpingHand.Hide();

				//TAP THE GREEN CHECK MARK
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.TapTheCheckmarkButton);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.5f));
				WorldController.HelpingHand.Show(WorldController.BoomBox.HelpingHandCheckMarkDummy.position, true);

				DoneButtonLocked = false;
				WorldController.SetSubmitButtonEnabled();
			}

			// Started without waiting, after whichever branch ran, so feedback expressions return
			// to idle one blurt at a time, 0.15 s apart.
			GameCoroutineService.Run(SetBlurtsIdle());
		}

		private IEnumerator<float> SetBlurtsIdle()
		{
			foreach (var blurtController in WorldController.BoomBox.GetAllBlurtsShuffle())
			{
				blurtController.PlayExpression(Idle);
				yield return GameCoroutineService.WaitForSeconds(0.15f);
			}
		}

		/// <summary>
		/// Ends a round that was not a first-try success: the word card drops, the blurts hop off
		/// and the box is reset, then SharedCaCleanup is called with passed false.
		/// </summary>
		private IEnumerator<float> ForcedCaCleanup()
		{
			for (int i = 0; i < 3; i++)
			{
				var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
				if (blurt != null)
				{
					blurt.PlayLinkAnimation(false);
				}
			}

			WorldController.WordCard.CardDown();

			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.LetsTryAnotherOne);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));

			PlaySound(Settings.SfxKeys.ExitAww);

			// Hops off from slot 5 down to 0, with the flag true only for answer boxes. Pauses of
			// 0.2 s follow each answer-box hop, and one follows slot 3, where the tray starts
			// closing early. Slots 5 and 4 leave together, and the whole loop takes 0.8 s.
			for (var i = 5; i >= 0; i--)
			{
				WorldController.BoomBox.GetBlurtInSlot(i)?.PlayWAHopOff(i < 3);
				if (i < 3)
					yield return GameCoroutineService.WaitForSeconds(0.2f);
				//open the tray sound earlier.
				if (i == 3)
				{
					WorldController.BoomBox.OpenTray(false);
					yield return GameCoroutineService.WaitForSeconds(0.2f);
				}
			}

			yield return GameCoroutineService.WaitForSeconds(1f);
			PlaySound(Settings.SfxKeys.BlurtsMoving);

			WorldController.BoomBox.OpenTray(false);
			WorldController.BoomBox.OpenMainDoor(false);
			PlaySound(Settings.SfxKeys.DoorOpen);

			yield return GameCoroutineService.WaitForSeconds(2.5f);

			WorldController.BoomBox.FreeUpSlotsAndBlurts();
			WorldController.SetupDefaultBlurts();
			WorldController.BoomBox.SetButtonEnabled(false);
			WorldController.BoomBox.ResetBlurtPositions(true, true);

			// Movement and step sounds that may still be looping are stopped after the box is
			// reset.
			GameAudioService.Stop(Settings.SfxKeys.BlurtsMoving, false);
			GameAudioService.Stop(Settings.SfxKeys.BlurtStep, false);

			GameCoroutineService.Run(SharedCaCleanup(false), Settings.CoreGameCoroutineTag);
		}

		/// <summary>
		/// Puts blurts away after a success unless the caller already did so. The tutorial path and
		/// the bonus path pass true. Always ends in SharedCaCleanup with passed true.
		/// </summary>
		private IEnumerator<float> AfterCaCleanup(bool blurtsAlreadyHidden = false)
		{
			if (!blurtsAlreadyHidden)
			{
				//Put blurts away and reset vars
				WorldController.BoomBox.OpenMainDoor(false);
				WorldController.BoomBox.OpenTray(false);

				yield return GameCoroutineService.WaitForSeconds(1.5f);

				WorldController.BoomBox.FreeUpSlotsAndBlurts();
				WorldController.SetupDefaultBlurts();
				WorldController.BoomBox.OpenHatch(false);

				WorldController.BoomBox.SetButtonEnabled(false);
				WorldController.BoomBox.ResetBlurtPositions(true, true);
				
				// One frame passes after resetting positions before the link animations on slots 0
				// to 6 are turned off.
				yield return 0;
				for (int i = 0; i < 7; i++)
				{
					var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
					if (blurt != null)
					{
						blurt.PlayLinkAnimation(false);
					}
				}
			}

			GameCoroutineService.Run(SharedCaCleanup(true), Settings.CoreGameCoroutineTag);
		}

		/// <summary>
		/// Reports the round end and then either ends the game or starts the next round. Attempts
		/// are WaLevel plus one, so a success after two wrong submits reports 3 attempts and used
		/// scaffolding.
		/// </summary>
		private IEnumerator<float> SharedCaCleanup(bool passed)
		{
			var roundEndEvent = new RoundEndEvent((long)((Time.time - _roundStartTime) * 1000.0f), passed ? 1 : 0, "gameplay_round", Guid.NewGuid().ToString(), RoundNumber);
			roundEndEvent.SetUsedScaffolding(WaLevel >= 1);
			roundEndEvent.SetAttempts(WaLevel + 1);
			LearningAnalyticsService.AddAnalyticsEvent(roundEndEvent);

			ScoreService.PopulateEndActivityRoundData();

			// The level ends after the last round or when the sound sheet holds the maximum number
			// of words. Example: with RoundsCountInLevel 10, CurrentRoundIndex 9 gives 10 >= 10
			// and ends the game.
			if (PlayerDataService.CurrentRoundIndex + 1 >= PlayerDataService.RoundsCountInLevel || WorldController.SoundSheet.WordsEarnedAtMax())
			{
				WorldController.WordCard.Reset();
				yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.SoundSheet.SoundRoundSequence(), Settings.CoreGameCoroutineTag));
				GameEnd(new GameEndedEventArgs(GameEndType.Standard));
			}
			else
			{
				// The single & evaluates both operands. "Keep going" plays only after a passed
				// round with an even RoundNumber, checked before it is incremented.
				if (RoundNumber % 2 == 0 & passed)
				{
					PlaySound(Settings.NarratorVoKeys.KeepGoing);
				}

				RoundNumber++;
				WorldController.DiscardBlurtsInUse();

				DoneButtonLocked = true;
				WorldController.WordCard.EnableClicking(false);
				WorldController.SetSubmitButtonEnabled(false);

				// WaLevel must return to 0 before StartNextRound so the next round's first submit
				// is scored and logged as a first attempt.
				WaLevel = 0;
				GameCoroutineService.Run(StartNextRound(), WorldController.Settings.CoreGameCoroutineTag);
			}
		}
        
		//Inactivity Methods

		public void SubmitButtonSequenceExecutor(bool kill = false)
		{
			if (!kill)
			{
				KillAddSoundSequence();
				StartInactivitySequence(SubmitButtonSequence, 3f, "SubmitButtonSequence");
			}
			else
			{
				KillSubmitButtonSequence();
				StartPreviousInactivitySequence();
			}
		}

		//Lingering
		private IEnumerator<float> AddSoundSequence(float startDelay)
		{
			CurrentKillMethod = KillAddSoundSequence;

			yield return GameCoroutineService.WaitForSeconds(startDelay);

			//NOW ADD A SOUND TO THE BOX TO MAKE THE WORD
			var sound = PlaySound(Settings.NarratorVoKeys.NowAddASoundToTheBoxToMakeTheWord);

			// Only the empty answer boxes are lit, which points at where a sound is still needed.
			for (var i = 0; i < 3; i++)
			{
				if (!WorldController.BoomBox.SlotOccupied[i])
				{
					WorldController.BoomBox.EnableBoxLight(i);
				}
			}
            
			// The narration promise is polled every frame until it resolves or rejects, so the
			// wiggle starts only after the line ends.
			while (sound.State is not PromiseState.Resolved and not PromiseState.Rejected)
			{
				yield return 0;
			}

			WorldController.WordCard.Wiggle();
			yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.4f));
			WorldController.BoomBox.DisableAllBoxLights();

			GameCoroutineService.Run(AddSoundSequence(GetNewStartDelay(startDelay)), CurrentInactivityTag);
		}

		/// <summary>
		/// Prompt to press the check button once all boxes are filled. It logs an inactivity event
		/// after real waits, then repeats with the GetNewStartDelay schedule under
		/// CurrentInactivityTag.
		/// </summary>
		private IEnumerator<float> SubmitButtonSequence(float startDelay)
		{
			CurrentKillMethod = KillSubmitButtonSequence;
            
			yield return GameCoroutineService.WaitForSeconds(startDelay);

			if (startDelay > 0.0f)
			{
				LearningAnalyticsService.AddAnalyticsEvent(new InactivityPromptEvent($"IP_{Settings.NarratorVoKeys.IfYouThinkTheseSounds}", 
					(long)((Time.time - CurrentDelay) * 1000.0f)));
			}

			//Light up the boxes while wiggling the word
			GameCoroutineService.Run(DelayedEnableAllSpotlights(1.0f));

			//IF YOU THINK THESE SOUNDS 
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.IfYouThinkTheseSounds);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(3.25f));

			WorldController.WordCard.Wiggle();
			yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));

			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.TapTheCheckmarkButton);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.5f));

			WorldController.BoomBox.DisableAllBoxLights();

			GameCoroutineService.Run(SubmitButtonSequence(GetNewStartDelay(startDelay)), CurrentInactivityTag);
		}

		private IEnumerator<float> DelayedEnableAllSpotlights(float timeToWait)
		{
			yield return GameCoroutineService.WaitForSeconds(timeToWait);

			WorldController.BoomBox.EnableAllBoxLights();
		}

		/// <summary>
		/// Maps the current prompt delay to the next one by exact comparison with the literals used
		/// by callers: 0 or 3 give 10, 10 gives 20, and anything else gives 30. Prompts therefore
		/// settle at 30 s apart.
		/// </summary>
		float GetNewStartDelay(float delay)
		{
			if (delay == 0.0f)
			{
				return 10f;
			}
			if(delay == 3.0f)
			{
				return 10f;
			}
			if (delay == 10.0f)
			{
				return 20f;
			}

			return 30f;
		}

		/// <summary>
		/// Round prompt for choosing which sound to change. Round 0 uses the tutorial wording, and
		/// later rounds add a 3 s pause and a "change one sound" line. The reschedule below follows
		/// the same table as GetNewStartDelay.
		/// </summary>
		private IEnumerator<float> Wa0Sequence(float startDelay)
		{
			CurrentKillMethod = Wa0KillMethod;

			yield return GameCoroutineService.WaitForSeconds(startDelay);

			if (startDelay > 0.0f)
			{
				LearningAnalyticsService.AddAnalyticsEvent(new InactivityPromptEvent($"IP_{Settings.NarratorVoKeys.WhichSoundDoYouNeedToChangeToMakeTheWord}", (long)((Time.time - CurrentDelay) * 1000f)));
			}
            
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.WhichSoundDoYouNeedToChangeToMakeTheWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(3.5f));

			WorldController.WordCard.Wiggle();
			yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));

			if (RoundNumber == 0)
			{
				//The tutorial
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.DragTheSoundThatDoesntBelongOutOfTheBox);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(3f));

				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.ThenAddANewSoundIntoTheBox);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2.5f));
			}
			else
			{
				//Change one sound to make the word
				yield return GameCoroutineService.WaitForSeconds(3f);

				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.ChangeOneSoundToMakeTheWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2.5f));

				WorldController.WordCard.Wiggle();
				yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));
			}
            
			var startDelayTemp = 0.0f;
            
			if(startDelay == 3.0f || startDelay == 0.0f)
			{
				startDelayTemp = 10.0f;
			}
			else if(startDelay == 10.0f)
			{
				startDelayTemp = 20.0f;
			}
			else
			{
				startDelayTemp = 30.0f;
			}

			GameCoroutineService.Run(Wa0Sequence(startDelayTemp), CurrentInactivityTag);
		}

		/// <summary>
		/// Stops every narration and card line Wa0Sequence can play, so killing it mid-prompt
		/// leaves no voice running.
		/// </summary>
		private void Wa0KillMethod()
		{
			GameAudioService.Stop(Settings.NarratorVoKeys.WhichSoundDoYouNeedToChangeToMakeTheWord, false);
			GameAudioService.Stop(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord, false);
			GameAudioService.Stop(Settings.NarratorVoKeys.DragTheSoundThatDoesntBelongOutOfTheBox, false);
			GameAudioService.Stop(Settings.NarratorVoKeys.ThenAddANewSoundIntoTheBox, false);
			GameAudioService.Stop(Settings.NarratorVoKeys.ChangeOneSoundToMakeTheWord, false);
		}

		private void KillAddSoundSequence()
		{
			GameAudioService.Stop(Settings.NarratorVoKeys.NowAddASoundToTheBoxToMakeTheWord, false);
			WorldController.BoomBox.DisableAllBoxLights();
		}

		private void KillSubmitButtonSequence()
		{
			GameAudioService.Stop(Settings.NarratorVoKeys.IfYouThinkTheseSounds, false);
			GameAudioService.Stop(Settings.NarratorVoKeys.MakeTheWord, false);
			GameAudioService.Stop(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord, false);
			GameAudioService.Stop(Settings.NarratorVoKeys.TapTheCheckmarkButton, false);
			WorldController.BoomBox.DisableAllBoxLights();
		}

		/// <summary>
		/// Prompt loop after the second wrong answer. It uses the emphasized card voice, keyed
		/// through string.Format with CardVoFormatEmphasized, and lights all boxes during the
		/// drag-out line. Its delays go 0, 10, 20, 30, with any other value giving 30.
		/// </summary>
		private IEnumerator<float> Wa2SubmitSequence(float startDelay)
		{
			CurrentKillMethod = KillWa2SubmitSequence;

			yield return GameCoroutineService.WaitForSeconds(startDelay);

			if (startDelay > 0.0f)
			{
				LearningAnalyticsService.AddAnalyticsEvent(new InactivityPromptEvent($"IP_{Settings.NarratorVoKeys.WhichSoundDoYouNeedToChangeToMakeTheWord}", 
					(long)((Time.time - CurrentDelay) * 1000f)));
			}

			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.WhichSoundDoYouNeedToChangeToMakeTheWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(3.75f));

			WorldController.WordCard.Wiggle();
			yield return WorldController.WaitUntilSoundDone(string.Format(Settings.CardVoKeys.CardVoFormatEmphasized, PlayerDataService.CurrentCorrectWord));
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));

			WorldController.BoomBox.EnableAllBoxLights();

			//DRAG THE SOUNDS THAT DOESN'T BELONG OUT OF THE BOX
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.DragTheSoundThatDoesntBelongOutOfTheBox);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2.5f));

			WorldController.BoomBox.DisableAllBoxLights();

			var startDelayTemp = 0.0f;
            
			if(startDelay == 0.0f)
			{
				startDelayTemp = 10.0f;
			}
			else if(startDelay == 10.0f)
			{
				startDelayTemp = 20.0f;
			}
			else
			{
				startDelayTemp = 30.0f;
			}

			GameCoroutineService.Run(Wa2SubmitSequence(startDelayTemp), CurrentInactivityTag);
		}

		private void KillWa2SubmitSequence()
		{
			GameAudioService.Stop(Settings.NarratorVoKeys.WhichSoundDoYouNeedToChangeToMakeTheWord, false);
			GameAudioService.Stop(Settings.NarratorVoKeys.DragTheSoundThatDoesntBelongOutOfTheBox, false);
			GameAudioService.Stop(string.Format(Settings.CardVoKeys.CardVoFormatEmphasized, PlayerDataService.CurrentCorrectWord), false);
			WorldController.BoomBox.DisableAllBoxLights();
		}

		/// <summary>
		/// Bonus round: no crank or blurt input. The card shows "bonus" and is earned on the sound
		/// sheet, an answered attempt is recorded from the current blurt strings, and the bonus
		/// tutorial runs before AfterCaCleanup(true) skips putting blurts away.
		/// </summary>
		private IEnumerator<float> RepeatGoalsLevelBonusSequence()
		{
			KillInactivitySequence();

			WorldController.BoomBox.ResetBlurtPositions();
			WorldController.WordCard.SetCardText("bonus");

			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.WelcomeBack);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.5f));

			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.YouveEarnedABonusWordCard);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));

			WorldController.WordCard.CardUp(true);

			yield return GameCoroutineService.WaitForSeconds(2f);

			WorldController.WordCard.BonusTransition();

			yield return GameCoroutineService.WaitForSeconds(1.75f);

			WorldController.SoundSheet.EarnWordCard("bonus");

			var solvedPayload = new SoundBlasterAttemptDataPayload
			{
				SelectedPhonemes = WorldController.BoomBox.GetAllBlurtStrings(false)
			};

			ScoreService.AddAnswered(solvedPayload);

			WorldController.WordCard.Reset();

			yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.SoundSheet.BonusTutorialSequence(), 
				Settings.CoreGameCoroutineTag));

			GameCoroutineService.Run(AfterCaCleanup(true), Settings.CoreGameCoroutineTag);
		}
		
		/// <summary>
		/// OnDestroy forwards to Dispose so the tagged coroutines stop with this object.
		/// </summary>
		void OnDestroy()
		{
			Dispose();
		}
        
		/// <summary>
		/// After the base disposal, the coroutines under the core gameplay tag, the current
		/// inactivity tag and "HelpingHandFollow" are killed.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			GameCoroutineService.KillAll(Settings.CoreGameCoroutineTag);
			GameCoroutineService.KillAll(CurrentInactivityTag);
			GameCoroutineService.KillAll("HelpingHandFollow");
		}
	}
}
