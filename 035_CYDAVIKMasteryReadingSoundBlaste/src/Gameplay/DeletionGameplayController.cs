/*
 * Runs the rounds of a deletion level. Each round the player pulls a lever, three sounds roll into
 * the answer boxes, the player drags out the one that does not belong and then taps the done
 * button to submit. The input handlers log analytics for every tap and drag first, then check
 * LeverLocked, DoneButtonLocked and each blurt's AcceptingInput before acting. Control passes from
 * ResetForLevel to StartIntroSequence and StartNextRound; the lever then runs DeletionCommonIntro,
 * then the tutorial or free play, then the submit, which picks CorrectAnswerSequence or
 * IncorrectAnswerSequence. Those end in ForcedCaCleanup or AfterCaCleanup, and SharedCaCleanup
 * then either ends the level or starts the next round. Timed steps are coroutines run under
 * Settings.CoreGameCoroutineTag. Reminder voices run as inactivity sequences that reschedule
 * themselves with growing delays, and RoundNumber, WaLevel and WrongBlurtString are shared by all
 * of these coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameData;
using CYDAVIK.Mastery.Reading.SoundBlaster.Boombox;
using CYDAVIK.Mastery.Reading.SoundBlaster.Blurts;
using CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay.Actions;
using CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay;
using CYDAVIK.Mastery.Reading.SoundBlaster.PlayerData;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay
{
    /// <summary>
    /// Handles the gameplay for Deletion Type levels.
    /// </summary>
    internal class DeletionGameplayController : GameplayController<DeletionGameplaySettings>
    {
        /// <summary>
        /// The current round index.
        /// </summary>
        int RoundNumber;

        /// <summary>
        /// The time the current drag started.
        /// </summary>
        float _dragStartTime;

        /// <summary>
        /// The time the current round started.
        /// </summary>
        float _roundStartTime;

        /// <summary>
        /// The slot the dragged blurt started in.
        /// </summary>
        int _originSlot;

        /// <summary>
        /// The current wrong blurt string.
        /// </summary>
        string WrongBlurtString = "";

        /// <summary>
        /// Whether the lever is locked.
        /// </summary>
        bool _leverLocked = true;

        /// <summary>
        /// Whether the lever is locked.
        /// </summary>
        public bool LeverLocked
        {
            // Set to false only in StartNextRound for rounds that are not bonus rounds, and set
            // back to true only in TryLever, so the lever acts at most once per round.
            get { return _leverLocked; }
            private set { _leverLocked = value; }
        }

        /// <summary>
        /// Whether the done button is locked.
        /// </summary>
        bool _doneButtonLocked = true;

        /// <summary>
        /// Whether the done button is locked.
        /// </summary>
        public bool DoneButtonLocked
        {
            // Unlocked only where the player may answer: after the remove-type intro, at the end
            // of TutorialSequence, and in each wrong-answer branch. It is locked again by each
            // accepted submit, in StartNextRound and when SharedCaCleanup moves to the next round.
            get { return _doneButtonLocked; }
            private set { _doneButtonLocked = value; }
        }

        /// <summary>
        /// Called when the blurt is dragged/clicked.
        /// </summary>
        /// <param name="sender">Who sent the event.</param>
        /// <param name="args">Arugments accompanied with the event.</param>
        protected override void OnBlurtDragged(System.Object sender, DraggableEventArgs args)
        {
            // Events whose sender is not a blurt controller are ignored, so the switch below can
            // use blurt members without null checks.
            IBlurtController blurt = sender as IBlurtController;

            if (blurt == null)
                return;

            switch (args.DragType)
            {
			   case DraggableEventArgs.EventType.ClickEnter:
			       {
					   // A tap made while more than one finger touches the screen is dropped
					   // before any analytics, so it is neither logged nor acted on.
					   if(Input.touchCount > 1) {
						   return;
					   }
					   // The tap is logged even when the blurt is not accepting input; the third
					   // argument records whether it was, so analytics can tell rejected taps from
					   // used ones.
					   var tapEvent = new TapInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), blurt.ObjectName, blurt.AcceptingInput);
					   // Phonemes are logged wrapped in slashes, so a blurt with phoneme s is
					   // logged as /s/; the same format is used for every blurt event and for the
					   // submit values.
					   tapEvent.SetObjectValue("/" + blurt.Phoneme + "/");
					   LearningAnalyticsService.AddAnalyticsEvent(tapEvent);
					   if (!blurt.AcceptingInput)
						   return;

					   // An accepted tap resets the blurt's rotation, plays its sound through the
					   // boom box and restarts the inactivity prompts with -1, the same argument
					   // DragEnd and the word card pass.
					   blurt.Transform.rotation = Quaternion.identity;
					   WorldController.BoomBox.PlayBlurtPhoneme(blurt);
					   RestartInactivitySequence(-1);
				   }
				   break;
               case DraggableEventArgs.EventType.DragBegin:
				   {
					   // Like a tap, a drag begin with more than one finger down is dropped; the
					   // update and end cases below have no such check.
					   if(Input.touchCount > 1) {
						   return;
					   }
					   // Unlike a tap, a drag on a blurt that is not accepting input returns
					   // before logging, so such drags leave no analytics trace.
					   if (!blurt.AcceptingInput)
						   return;
					   var dragBeginEvent = new DragBeginInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), blurt.ObjectName, blurt.AcceptingInput);
					   dragBeginEvent.SetObjectValue("/" + blurt.Phoneme + "/");
					   LearningAnalyticsService.AddAnalyticsEvent(dragBeginEvent);
					   // The drag start time and origin slot saved here are read at DragEnd, for
					   // the drag duration and for choosing the answer change type.
					   _dragStartTime = Time.time;
					   _originSlot = blurt.SlotOccupied;
					   // Detaches the blurt before it follows the pointer: its slot is released
					   // and its physics, collider and tweens are turned off.
					   BlurtDragFunctions(blurt);
				   }
				   break;
               case DraggableEventArgs.EventType.DragUpdate:
				   {
					   // DragUpdate events for a blurt that has stopped accepting input in
					   // mid-drag are ignored, so the blurt stops following the pointer.
					   if (!blurt.AcceptingInput)
						   return;

					   // BlurtDragFunctions is repeated on every update, so each of its steps has
					   // to tolerate running again on a blurt that is already detached.
					   BlurtDragFunctions(blurt);

					   // The blurt is moved to Input.mousePosition projected onto the world's
					   // default plane, not to args.DragPosition.
					   WorldController.MoveBlurtToScreenPosProjectedOnDefaultPlane(blurt, Input.mousePosition);
				   }
				   break;
               case DraggableEventArgs.EventType.DragEnd:
				   {
					   if (!blurt.AcceptingInput)
						   return;

					   // The detach steps run once more here; the collider they switch off is
					   // switched back on further down, after the drop slot has been chosen.
					   BlurtDragFunctions(blurt);
					   RestartInactivitySequence(-1);

					   // FindClosestSlot gives a negative value when the drop is not near a slot.
					   // Slots 0 to 2 are the answer boxes, named left, center and right in
					   // analytics, and any other slot number is logged as shelf.
					   int slotToPutDown = WorldController.BoomBox.FindClosestSlot(blurt);
					   // The duration is milliseconds since DragBegin: a drag from 2.0 s to 3.25 s
					   // logs 1250. The second position is DragPosition minus DragDelta.
					   var dragEndEvent = new DragEndInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), new Vector2(args.DragPosition[0] - args.DragDelta[0], args.DragPosition[1] - args.DragDelta[1]), blurt.ObjectName, (long)((Time.time - _dragStartTime) * 1000f));
					   dragEndEvent.SetDestinationObjectName(slotToPutDown >= 0 && slotToPutDown < 3 ? "answer_box_" + GetAnswerBoxPositionFromInt(slotToPutDown) : "shelf");

					   // Destination empty is logged as true for any slot that was found, shelf
					   // slots included, and as false only for a negative slot.
					   dragEndEvent.SetDestinationEmpty(slotToPutDown >= 0);
					   LearningAnalyticsService.AddAnalyticsEvent(dragEndEvent);
					   // Turns the collider back on, which BlurtDragFunctions switched off, so the
					   // blurt can be clicked and dragged again.
					   blurt.SetColliderEnabled( true);
					   // A negative slot means no slot took the blurt, so it is handed back to
					   // physics and jumps to the shelf in a coroutine with its own tag rather
					   // than the core game tag.
					   if (slotToPutDown < 0) //Bad position
					   {
						   blurt.IsRigidBodyEnabled = true;
						   GameCoroutineService.Run(blurt.JumpToShelf(),"MSBBlurtJump");
					   }
					   // The answer change kind comes from the origin slot saved at DragBegin and
					   // the new slot, and GetSelectedValue reads the boxes after the drop. This
					   // event is logged for negative slots too, with shelf as the drop zone.
					   var answerChangeEvent = new AnswerChangeEvent(GetEventType(_originSlot, slotToPutDown), "/" + blurt.Phoneme + "/", GetSelectedValue());
					   answerChangeEvent.SetAnswerDropzone(slotToPutDown >= 0 && slotToPutDown < 3 ? "answer_box_" + GetAnswerBoxPositionFromInt(slotToPutDown) : "shelf");
					   LearningAnalyticsService.AddAnalyticsEvent(answerChangeEvent);

				   }
				   break;
            }            
        }
		/// <summary>
		/// Maps an answer box index to its analytics name: 0 gives left, 1 gives center, and any
		/// other value, negatives included, gives right. Callers here only pass 0 to 2.
		/// </summary>
		string GetAnswerBoxPositionFromInt(int position)
        {
            switch (position)
            {
			   case 0:
				   return "left";
			   case 1:
				   return "center";
		    }
		    return "right";
        }

        /// <summary>
        /// Done once when a blurt is dragged.
        /// </summary>
        /// <param name="blurt">The blurt to do the drag functions for.</param>
        void BlurtDragFunctions(IBlurtController blurt)
        {
            // Runs on drag begin, on every drag update and on drag end. It turns off physics and
            // the collider, frees the slot, stops tweens, moves the blurt under the scene
            // transform and clears its cubby state.
            blurt.IsRigidBodyEnabled = false;
		    blurt.SetColliderEnabled( false);
		    WorldController.BoomBox.ReleaseSlot(blurt);
            // DOKill(false) stops running tweens without jumping them to their end values, so the
            // blurt stays where the pointer holds it.
            blurt.Transform.DOKill(false);
            blurt.Transform.parent = WorldController.SceneTransform;
            blurt.SetAsCubbyBlurt(false);

            // Picking up a blurt whose HomeSlot is 6 also calls OpenHatch(false).
            if (blurt.HomeSlot == 6)
            {
                WorldController.BoomBox.OpenHatch(false);
            }
        }

        /// <summary>
        /// Called when the done button is clicked.
        /// </summary>
        /// <param name="sender">Who sent the event.</param>
        /// <param name="args">Arugments accompanied with the event.</param>
        protected override void OnSubmitButtonClicked(System.Object sender, ClickableEventArgs args)
        {
            if(Input.touchCount > 1) {
                return;
            }
			// The tap is logged with the done button's enabled state before the lock checks, so
			// rejected taps are recorded as well.
			TapInteractionEvent tapEvent = new TapInteractionEvent (new Vector2 (Input.mousePosition.x, Input.mousePosition.y), "done_button", WorldController.BoomBox.DoneButtonEnabled);
			LearningAnalyticsService.AddAnalyticsEvent (tapEvent);
            // A locked or disabled button only restarts the inactivity sequence, passing 0, and
            // does nothing else.
            if (DoneButtonLocked || !WorldController.BoomBox.DoneButtonEnabled)
            {
                RestartInactivitySequence(0);
				return;
			}

			// Locking first sends any further taps into the branch above until a wrong-answer
			// branch or the tutorial unlocks the button again.
			DoneButtonLocked = true;

            PlaySound(Settings.SfxKeys.GreenButton);
			// The submit button, word card clicks, helping hand and inactivity prompts are all
			// turned off while the answer plays out.
			WorldController.SetSubmitButtonEnabled(false);
			WorldController.WordCard.EnableClicking(false);
			WorldController.HelpingHand.Hide();
            KillInactivitySequence();

            bool isCorrect = false;
			string combinedStr = "";
			// Builds the expected string by joining the answer parts, and builds the slash-wrapped
			// list for analytics. Answer parts s and a give sa and the list /s/, /a/.
			var valueList = new string[PlayerDataService.CurrentAnswer.Length];
			for (int i = 0; i < PlayerDataService.CurrentAnswer.Length; i++)
			{
				combinedStr += PlayerDataService.CurrentAnswer[i];
				valueList[i] = "/" + PlayerDataService.CurrentAnswer[i] + "/";
			}
            // Correctness is exact, case-sensitive string equality between the boom box's combined
            // blurt string and the joined answer.
            isCorrect = WorldController.BoomBox.GetBlurtCombinedString() == combinedStr;
			// First try is reported only when no hint has been given yet (hint level 0); any other
			// level is reported as retained activity.
			var fullCredit = WaLevel == 0;
			var submitEvent = new SubmitEvent(isCorrect, fullCredit ? SubmitEvent.EventType.FirstTry :  SubmitEvent.EventType.RetainActivity , GetSelectedValue(false), valueList);
			LearningAnalyticsService.AddAnalyticsEvent(submitEvent);
			// Blurt input stays off while either answer sequence runs; only the wrong-answer
			// branches at levels 1 and 2 turn all of it back on.
			WorldController.AllowBlurtInput(false);
            // The chosen sequence runs under the core tag, so Dispose stops it together with the
            // rest of the round.
            GameCoroutineService.Run(isCorrect ? CorrectAnswerSequence() : IncorrectAnswerSequence(), Settings.CoreGameCoroutineTag);
        }

        /// <summary>
        /// Called when the WordCard is clicked.
        /// </summary>
        /// <param name="sender">Who sent the event.</param>
        /// <param name="args">Arugments accompanied with the event.</param>
        protected override void OnWordCardClicked(System.Object sender, ClickableEventArgs args)
        {
            if(Input.touchCount > 1) {
                return;
            }
			// Logged as usable only when the card is not locked, matching the check just below.
			TapInteractionEvent tapEvent = new TapInteractionEvent (new Vector2 (Input.mousePosition.x, Input.mousePosition.y), "word_card", !WorldController.WordCard.CardLocked);
			tapEvent.SetObjectValue("");
			LearningAnalyticsService.AddAnalyticsEvent (tapEvent);
            if (WorldController.WordCard.CardLocked)
                return;

            // An unlocked card wiggles, restarts the inactivity prompts and plays the word's card
            // audio, whose key is CardVoFormat followed by the current word.
            WorldController.WordCard.Wiggle();
            RestartInactivitySequence(-1);
            GameAudioService.Play(Settings.CardVoKeys.CardVoFormat + WorldController.WordCard.CurrentWord);
        }

        /// <summary>
        /// Called when the lever is clicked.
        /// </summary>
        /// <param name="sender">Who sent the event.</param>
        /// <param name="args">Arugments accompanied with the event.</param>
        protected override void OnLeverClicked(System.Object sender, ClickableEventArgs args)
        {
            if(Input.touchCount > 1) {
                return;
            }
			// The lever tap is logged with the lock state before TryLever decides whether to act.
			TapInteractionEvent tapEvent = new TapInteractionEvent (new Vector2 (Input.mousePosition.x, Input.mousePosition.y), "crank",!LeverLocked);
			tapEvent.SetObjectValue("");
			LearningAnalyticsService.AddAnalyticsEvent (tapEvent);
            TryLever();
		}

		/// <summary>
		/// Called when the shelf is clicked.
		/// </summary>
		/// <param name="sender">Who sent the event.</param>
		/// <param name="args">Arugments accompanied with the event.</param>
		protected override void OnShelfClicked(System.Object sender, ClickableEventArgs args)
		{
			if(Input.touchCount > 1) {
				return;
			}
			// Shelf, cubby and answer box taps are only logged, always as not usable, and change
			// no game state.
			TapInteractionEvent tapEvent = new TapInteractionEvent (new Vector2 (Input.mousePosition.x, Input.mousePosition.y), "shelf", false);
			LearningAnalyticsService.AddAnalyticsEvent (tapEvent);
		}

		/// <summary>
		/// Called when the cubby is clicked.
		/// </summary>
		/// <param name="sender">Who sent the event.</param>
		/// <param name="args">Arugments accompanied with the event.</param>
		protected override void OnCubbyClicked(System.Object sender, ClickableEventArgs args)
		{
			if(Input.touchCount > 1) {
				return;
			}
			TapInteractionEvent tapEvent = new TapInteractionEvent (new Vector2 (Input.mousePosition.x, Input.mousePosition.y), "cubby", false);
			LearningAnalyticsService.AddAnalyticsEvent (tapEvent);
		}

		/// <summary>
		/// Called when the slot 1 is clicked.
		/// </summary>
		/// <param name="sender">Who sent the event.</param>
		/// <param name="args">Arugments accompanied with the event.</param>
		protected override void OnSlot1Clicked(System.Object sender, ClickableEventArgs args)
		{
			if(Input.touchCount > 1) {
				return;
			}
			// OnSlot1Clicked is the box that drag analytics call index 0, so both use the name
			// answer_box_left.
			TapInteractionEvent tapEvent = new TapInteractionEvent (new Vector2 (Input.mousePosition.x, Input.mousePosition.y), "answer_box_left", false);
			LearningAnalyticsService.AddAnalyticsEvent (tapEvent);
		}

		/// <summary>
		/// Called when the slot 2 is clicked.
		/// </summary>
		/// <param name="sender">Who sent the event.</param>
		/// <param name="args">Arugments accompanied with the event.</param>
		protected override void OnSlot2Clicked(System.Object sender, ClickableEventArgs args)
		{
			if(Input.touchCount > 1) {
				return;
			}
			// Slot 2 here is the box at drag index 1, the center box.
			TapInteractionEvent tapEvent = new TapInteractionEvent (new Vector2 (Input.mousePosition.x, Input.mousePosition.y), "answer_box_center", false);
			LearningAnalyticsService.AddAnalyticsEvent (tapEvent);
		}

		/// <summary>
		/// Called when the slot 3 is clicked.
		/// </summary>
		/// <param name="sender">Who sent the event.</param>
		/// <param name="args">Arugments accompanied with the event.</param>
		protected override void OnSlot3Clicked(System.Object sender, ClickableEventArgs args)
		{
			if(Input.touchCount > 1) {
				return;
			}
			// Slot 3 here is the box at drag index 2, the right box.
			TapInteractionEvent tapEvent = new TapInteractionEvent (new Vector2 (Input.mousePosition.x, Input.mousePosition.y), "answer_box_right", false);
			LearningAnalyticsService.AddAnalyticsEvent (tapEvent);
		}

		/// <summary>
		/// Called when the lever is dragged.
		/// </summary>
		/// <param name="sender">Who sent the event.</param>
		/// <param name="args">Arugments accompanied with the event.</param>
		protected override void OnLeverDragged(System.Object sender, DraggableEventArgs args)
		{
			// Lever drags write the same _dragStartTime field that blurt drags use, so a lever
			// drag end is timed from the most recent drag begin of either kind.
			switch (args.DragType)
			{
				case DraggableEventArgs.EventType.DragBegin:
					{
						if(Input.touchCount > 1) {
							return;
						}
						// The drag begin is logged with the lever's lock state before TryLever
						// runs.
						var tapEvent = new DragBeginInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), "crank", !LeverLocked);
						tapEvent.SetObjectValue("");
						LearningAnalyticsService.AddAnalyticsEvent(tapEvent);
						_dragStartTime = Time.time;
						// Starting a drag on the lever pulls it through the same TryLever check a
						// tap uses; the movement of the drag itself does not matter.
						TryLever();
					}
					break;
				case DraggableEventArgs.EventType.DragEnd:
					{
						// The lever's drag end is logged whatever the lock state and without a
						// multi-touch check, with its duration in milliseconds and the position
						// minus delta as the second point.
						var dragEndEvent = new DragEndInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), new Vector2(args.DragPosition[0] - args.DragDelta[0], args.DragPosition[1] - args.DragDelta[1]), "crank", (long)((Time.time - _dragStartTime) * 1000f));
						LearningAnalyticsService.AddAnalyticsEvent(dragEndEvent);
					}
					break;
			}
		}

        /// <summary>
        /// Pulls the lever for both taps and drags. When it is locked, the inactivity sequence is
        /// only restarted with 0. Otherwise the lever locks itself so the pull happens once per
        /// round, DeletionCommonIntro starts, the crank reminder voices stop and the prompts and
        /// hand are cleared.
        /// </summary>
        void TryLever() {
			if (LeverLocked)
			{
				RestartInactivitySequence(0);
				return;
			}

            LeverLocked = true;
			// PullLever runs before the intro coroutine starts, so the lever animation and the
			// shuffle timeline begin together.
			WorldController.BoomBox.PullLever();
            GameCoroutineService.Run(DeletionCommonIntro(), Settings.CoreGameCoroutineTag);
			GameAudioService.Stop(WorldController.Settings.NarratorVoKeys.ToGetStartedPullTheCrank,false);
			GameAudioService.Stop(WorldController.Settings.NarratorVoKeys.KeepGoing, false);
            KillInactivitySequence();
            WorldController.HelpingHand.Hide();
        }

        /// <summary>
        /// Plays a sound.
        /// </summary>
        /// <param name="soundToPlay">The sound to play.</param>
        IPromise PlaySound (string soundToPlay)
        {
            // Returns the audio promise. Every caller in this class ignores it and uses fixed
            // waits or WaitUntilSoundDone for timing.
            return GameAudioService.Play (soundToPlay);
        }

        /// <summary>
        /// Resets internal values for the current level.
        /// </summary>
        protected override IPromise ResetForLevel()
        {
            // Prepares a new level. The score service is resolved again from the container and
            // reset, player data is reset, WorldController is given this controller's Settings,
            // the dome blurts are set up and put to sleep, and the done button callback is wired.
            base.ResetForLevel();

            // ScoreService is taken from the container on every level reset, so each level uses
            // whatever instance the container returns at that moment.
            ScoreService = Container.Resolve<IScoreService>();
            ScoreService.ResetForLevel();

            PlayerDataService.ResetForLevel();
            WorldController.Settings = Settings;
            WorldController.BoomBox.SetupDomeBlurts();
            // The boom box calls SubmitButtonSequenceExecutor to start or stop the done-button
            // reminder.
            WorldController.BoomBox.DoneButtonActiveFunction = SubmitButtonSequenceExecutor;
            WorldController.SoundSheet.LocateSoundCardTransforms();
            WorldController.BoomBox.SetDomeBlurtsToSleep();
            // The intro runs as a coroutine and the promise below is already resolved, so the
            // caller does not wait for the intro to finish.
            GameCoroutineService.Run(StartIntroSequence(), Settings.CoreGameCoroutineTag);
            return Promise.Resolved();
        }

        /// <summary>
        /// Plays the intro sequence for rounds.
        /// </summary>
        IEnumerator<float> StartIntroSequence()
        {
            // Timeline: 0.5 s, then round start with the button off and intro blurts, 1.5 s, then
            // the entrance sound, 4.5 s, then the intro blurts are disabled and the first round
            // starts, 6.5 s after the level reset.
            yield return GameCoroutineService.WaitForSeconds(0.5f);
            WorldController.BoomBox.RoundStart();
            WorldController.BoomBox.SetButtonEnabled(false);
            WorldController.BoomBox.StartIntroBlurts();
			yield return GameCoroutineService.WaitForSeconds(1.5f);
            GameAudioService.Play(Settings.SfxKeys.Entrance);
            yield return GameCoroutineService.WaitForSeconds(4.5f);
            GameCoroutineService.Run(WorldController.BoomBox.DisableIntroBlurts());
            GameCoroutineService.Run(StartNextRound(), Settings.CoreGameCoroutineTag);
			// _roundStartTime is set again here after StartNextRound has been started;
			// StartNextRound also sets it at its own start.
			_roundStartTime = Time.time;
		}

        /// <summary>
        /// Sets up the next round.
        /// </summary>
        IEnumerator<float> StartNextRound()
        {
            // The order matters: score round state is reset, player data moves to the next round
            // and is reset, and only after that are the choices, answer and word for this round
            // read.
            _roundStartTime = Time.time;
            ScoreService.ResetForRound();
            PlayerDataService.TryProceedToNextRound();
            PlayerDataService.ResetForRound();
            // The choice at Position is kept as the phoneme the player has to remove. Later hints
            // find its blurt with GetBlurtByPhoneme.
            WrongBlurtString = PlayerDataService.CurrentChoices[PlayerDataService.Position];
            // Each round start gets a new GUID as its id and the label tutorial_round or
            // gameplay_round from IsTutorialRound. RoundNumber is reported, not CurrentRoundIndex.
            var roundBeginEvent = new RoundStartEvent(PlayerDataService.IsTutorialRound ? "tutorial_round" : "gameplay_round", System.Guid.NewGuid().ToString(), RoundNumber);
            roundBeginEvent.SetTargetValue(PlayerDataService.CurrentAnswerWithSlashes);
            roundBeginEvent.SetPossibleChoices(PlayerDataService.CurrentChoicesWithSlashes);
            roundBeginEvent.AddField("target_word", PlayerDataService.CurrentCorrectWord);
            LearningAnalyticsService.AddAnalyticsEvent(roundBeginEvent);
			// Any reminder still running from the previous round is stopped before this round's
			// prompts start.
			KillInactivitySequence();
            // A bonus card round skips the lever and plays the bonus sequence. Every other round
            // points the hand at the lever, unlocks the lever and keeps the done button locked.
            if (PlayerDataService.CurrentWordActionType == GameplayActionType.bonus_card)
            {
                GameCoroutineService.Run(RepeatGoalsLevelBonusSequence(), Settings.CoreGameCoroutineTag);
            }
            else
            {
				WorldController.HelpingHand.Show(WorldController.BoomBox.HelpingHandLeverDummy.position);
                // The level's first round plays the crank instruction at once. Later rounds with
                // an even RoundNumber start the crank prompt after 4 s, and odd ones get no
                // prompt: RoundNumber 1 has none, RoundNumber 2 has one.
                if (PlayerDataService.CurrentRoundIndex == 0)
                {
                    GameAudioService.Play(Settings.NarratorVoKeys.ToGetStartedPullTheCrank);
                }
                else if(RoundNumber % 2 == 0)
                {
                    StartInactivitySequence(PullTheCrankPrompt, 4.0f, "PullTheCrankCoRoutine");
                }

                WorldController.HelpingHand.Show(WorldController.BoomBox.HelpingHandLeverDummy.position);
                LeverLocked = false;
				DoneButtonLocked = true;
			}

            // Yields once at the end; all of the setup above has already run before that first
            // yield.
            yield return 0;
        }

        /// <summary>
        /// The common portions of the intro.
        /// </summary>
        IEnumerator<float> DeletionCommonIntro()
        {
            // Runs after the lever pull. Timeline: dome lights, 0.5 s, dome blurts idle, 1 s, then
            // shuffle with its sounds and the button off, then 4 s before the new blurts are
            // fetched.
            WorldController.BoomBox.EnableDomeLights();
            yield return GameCoroutineService.WaitForSeconds(0.5f);
            WorldController.BoomBox.SetDomeBlurtsToIdle();
			yield return GameCoroutineService.WaitForSeconds(1f);
            WorldController.BoomBox.Shuffle();
            PlaySound(Settings.SfxKeys.ShuffleBlurts);
            WorldController.BoomBox.SetButtonEnabled(false);
            PlaySound(Settings.SfxKeys.Rolling);
			yield return GameCoroutineService.WaitForSeconds(3f + 1f);

            WorldController.BoomBox.SetDomeBlurtsToSleep();
            // Called in this order, so SetBlurtPhonemes works on the blurts just taken from the
            // dome and placed by ResetBlurtPositions, and the card is given the round's word.
            WorldController.GrabNewBlurtsFromDome();
            WorldController.BoomBox.ResetBlurtPositions(false, false);
            WorldController.SetBlurtPhonemes();
            WorldController.WordCard.SetCardText(PlayerDataService.CurrentCorrectWord);
            // The main door and tray open, and each blurt in an answer box plays its round entry
            // while the roll sound plays.
            WorldController.BoomBox.OpenMainDoor(true);
            WorldController.BoomBox.OpenTray(true);
            PlaySound(WorldController.Settings.SfxKeys.BlurtRoll);
            // Only slots 0 to 2, the answer boxes, are visited; empty boxes are skipped here and
            // in the loops that follow.
            for (int i = 0; i < 3; i++)
            {
                var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
                if (blurt != null)
                {
                    blurt.RoundEntry();
                }
            }

			yield return GameCoroutineService.WaitForSeconds(2.5f);
            // Each filled box plays its sound with its light on for 1 s, so three filled boxes
            // take 3 s in turn.
            for (int i = 0; i < 3; i++)
            {
                if (WorldController.BoomBox.GetBlurtInSlot(i) != null)
                {
                    WorldController.BoomBox.PlayBlurtPhoneme(i, false);
                    WorldController.BoomBox.EnableBoxLight(i);
                    yield return GameCoroutineService.WaitForSeconds(1f);
                    WorldController.BoomBox.DisableBoxLight(i);
                }
            }

            for (int i = 0; i < 3; i ++)
            {
                var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
                if (blurt != null)
                {
                    // The link animation starts on all box blurts together, and 1.25 s later all
                    // box lights come on for the chorus.
                    blurt.PlayLinkAnimation(true);
                }
            }
            yield return GameCoroutineService.WaitForSeconds(1.25f);
            WorldController.BoomBox.EnableAllBoxLights();
            for (int i = 0; i < 3; i++)
            {
                var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
                if (blurt != null)
                {
                    // The phoneme is set to a before the jump that goes with the nonsense-word
                    // chorus; SetBlurtPhonemes further down puts back the real phonemes once the
                    // chorus and a 1.75 s pause are over.
                    blurt.Phoneme = "a";
                    blurt.PlayExpression(BlurtExpression.PhonemeJump);
                }
            }
			
			// The chorus key is NonsenseFormat followed by the round's nonsense word; the sequence
			// waits for that sound to finish.
			yield return WorldController.WaitUntilSoundDone(Settings.BlurtChorusKeys.NonsenseFormat + PlayerDataService.CurrentNonsenseWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.75f));
			WorldController.SetBlurtPhonemes();
            for (int i = 0; i < 3; i ++)
            {
                var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
                if (blurt != null)
                {
                    blurt.PlayLinkAnimation(false);
                }
            }
            WorldController.BoomBox.DisableAllBoxLights();
			// Only the tutorial and remove action types carry on from here. Tutorial rounds move
			// to TutorialSequence; remove rounds raise the card, allow blurt input and card
			// clicks, unlock the done button and start the drag reminder with no delay. Any other
			// type runs neither branch.
			if (PlayerDataService.CurrentWordActionType == GameplayActionType.tutorial)
            {
                GameCoroutineService.Run(TutorialSequence(), Settings.CoreGameCoroutineTag);
			}
			else if(PlayerDataService.CurrentWordActionType == GameplayActionType.remove)
			{
				WorldController.WordCard.CardUp();
				WorldController.AllowBlurtInput(true);
				WorldController.WordCard.EnableClicking(true);
				DoneButtonLocked = false;
				StartInactivitySequence(Wa0Sequence, 0f, "WA0Sequence");
			}
        }

		/// <summary>
		/// Sequence used for practices.
		/// </summary>
		IEnumerator<float> TutorialSequence()
		{
		    // Practice1 and Practice2 share one opening and Practice3 has its own; any other level
		    // name goes straight to the shared part below.
		    if (Settings.LevelName == "Practice1" || Settings.LevelName == "Practice2")
		    {
		        yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.ThatsASillyWord);
                yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.5f));
                yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.YouCanTakeAwayJustOneSound);
                yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(4.5f));
            }
		    else if (Settings.LevelName == "Practice3")
		    {
		        yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.ThisGameIsTricky);
                yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.5f));
                PlaySound(Settings.NarratorVoKeys.YouCanTakeAwayEitherTheFirstOrTheLastSound);
                // The second wait is DelayTwo minus DelayOne, so box 2 lights DelayTwo seconds
                // after the voice started: values 2 and 5 give waits of 2 and 3.
                yield return GameCoroutineService.WaitForSeconds(Settings.NarratorVoKeys.YouCanTakeAwayEitherTheFirstOrTheLastSoundDelayOne);
                WorldController.BoomBox.EnableBoxLight(0);
                // GetBlurtInSlot(0) and GetBlurtInSlot(2) are used here without null checks, so
                // Practice3 needs blurts in both outer boxes.
                WorldController.BoomBox.GetBlurtInSlot(0).PlayExpression(BlurtExpression.Excited);
                yield return GameCoroutineService.WaitForSeconds(Settings.NarratorVoKeys.YouCanTakeAwayEitherTheFirstOrTheLastSoundDelayTwo- Settings.NarratorVoKeys.YouCanTakeAwayEitherTheFirstOrTheLastSoundDelayOne);
                WorldController.BoomBox.DisableBoxLight(0);
                WorldController.BoomBox.EnableBoxLight(2);
                WorldController.BoomBox.GetBlurtInSlot(2).PlayExpression(BlurtExpression.Excited);
                yield return GameCoroutineService.WaitForSeconds(1.5f);
                WorldController.BoomBox.DisableBoxLight(2);
                yield return GameCoroutineService.WaitForSeconds(0.5f);
            }

			// The card goes up, then its word plays, then the question voice, then the word again,
			// each followed by the fixed extra wait given.
			WorldController.WordCard.CardUp();
			yield return GameCoroutineService.WaitForSeconds(0.5f);
			yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.WhichSoundDoesNotBelongInTheWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(3f));
			WorldController.WordCard.Wiggle();
			yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));
			// The wrong blurt has to be found by phoneme here, since the result is used without a
			// null check. Boxes 0 up to and including its slot are sounded in turn: a wrong blurt
			// in slot 1 plays boxes 0 and 1.
			int wrongBlurtSlot = WorldController.BoomBox.GetBlurtByPhoneme(WrongBlurtString).SlotOccupied;
			for (int i = 0; i <= wrongBlurtSlot; i++)
			{
				WorldController.BoomBox.EnableBoxLight(i);
				WorldController.BoomBox.PlayBlurtPhoneme(i, false);
				yield return GameCoroutineService.WaitForSeconds(1f);
				WorldController.BoomBox.DisableBoxLight(i);
			}
			yield return GameCoroutineService.WaitForSeconds(0.5f);
            WorldController.BoomBox.DisableBoxLight(wrongBlurtSlot);

			// The drag reminder runs under its own TutorialDrag tag, starts with no delay and
			// reschedules itself until KillAll stops it below.
			GameCoroutineService.Run(TutorialDragInactivitySequence(0),"TutorialDrag");
            var blurtToMove = WorldController.BoomBox.GetBlurtByPhoneme(WrongBlurtString);
            // The hand shows a move from the wrong blurt to the position of slot 4, and only that
            // blurt is allowed to take input.
            WorldController.HelpingHand.TweenFromTo(blurtToMove.CenterPosition, WorldController.BoomBox.BlurtSlots[4].position, 0.5f);
            WorldController.AllowSpecificBlurtInput(true, blurtToMove);
            // Checks every frame until the blurt's SlotOccupied is 3 or more, which means it has
            // left the three answer boxes.
            while (blurtToMove.SlotOccupied < 3)
            {
                yield return 0;
            }
            Debug.Log(blurtToMove.SlotOccupied);
			// The voices the drag reminder may be playing are stopped before its coroutines are
			// killed, so no reminder line keeps playing over the praise that follows.
			GameAudioService.Stop(Settings.NarratorVoKeys.DragTheSoundThatDoesNotBelongInTheWord);
			GameAudioService.Stop(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
			GameAudioService.Stop(Settings.NarratorVoKeys.OutOfTheBox);
			GameCoroutineService.KillAll("TutorialDrag");
            KillInactivitySequence();
            WorldController.AllowSpecificBlurtInput(false, blurtToMove);
			WorldController.HelpingHand.Hide();
            KillInactivitySequence();
			yield return GameCoroutineService.WaitForSeconds(1f);
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.ThatsRight);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.25f));
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.NowTheSoundsInTheBoxAre);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2.5f));
			// After the removal, each box that is still filled is sounded for 1 s with its light
			// on, so the player hears the sounds that are left.
			for (int i = 0; i < 3; i++)
			{
				if (WorldController.BoomBox.GetBlurtInSlot(i) != null)
				{
					WorldController.BoomBox.PlayBlurtPhoneme(i, false);
					WorldController.BoomBox.EnableBoxLight(i);
					yield return GameCoroutineService.WaitForSeconds(1f);
					WorldController.BoomBox.DisableBoxLight(i);
				}
			}
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.TheseTwoSoundsTogetherMake);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2.5f));
			// The card text is shown only now, after the removal, and then the word plays again.
			WorldController.WordCard.CardShowText();
			WorldController.WordCard.Wiggle();
			yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.TapTheCheckmarkButton);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.25f));
			// The tutorial ends with the done button enabled and unlocked and the hand on the
			// checkmark; the tap is then handled by OnSubmitButtonClicked.
			WorldController.BoomBox.SetButtonEnabled(true);
			WorldController.HelpingHand.Show(WorldController.BoomBox.HelpingHandCheckMarkDummy.position);
			DoneButtonLocked = false;
		}

		/// <summary>
		/// Drag reminder sequence for tutorials.
		/// </summary>
		/// <param name="startDelay">How long to delay before starting.</param>
		IEnumerator<float> TutorialDragInactivitySequence(float startDelay)
		{
			// Each pass waits startDelay, logs an inactivity prompt only when the delay is above
			// zero, plays the drag reminder voices and then runs itself again with the next delay
			// from GetNewStartDelay, so the delays go 0, 10, 20, 30, 30.
			yield return GameCoroutineService.WaitForSeconds(startDelay);
			if (startDelay > 0f)
			{
				// The elapsed time is logged in milliseconds as Time.time minus CurrentDelay.
				var inactivePromptEvent = new InactivityPromptEvent("IP_" + Settings.NarratorVoKeys.DragTheSoundThatDoesNotBelongInTheWord, (long)((Time.time - CurrentDelay) * 1000f));
				LearningAnalyticsService.AddAnalyticsEvent(inactivePromptEvent);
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
		/// Sequence for correct answers.
		/// </summary>
		IEnumerator<float> CorrectAnswerSequence()
		{
			// Records the answer with the strings from GetAllBlurtStrings(false), then picks a
			// transition variation. Random.Range with integer bounds 0 and 2 gives 0 or 1, and the
			// same value is later used by the blurts and the word card.
			KillInactivitySequence();
			var eventData = new SoundBlasterAttemptDataPayload();
		    eventData.SelectedPhonemes = WorldController.BoomBox.GetAllBlurtStrings(false);
            ScoreService.AddAnswered(eventData);

            int transitionVariation = UnityEngine.Random.Range(0, 2);
            yield return GameCoroutineService.WaitForSeconds(0.5f);

            var slot0 = WorldController.BoomBox.GetBlurtInSlot(0);
            var slot1 = WorldController.BoomBox.GetBlurtInSlot(1);
            var slot2 = WorldController.BoomBox.GetBlurtInSlot(2);
            // When boxes 0 and 2 are filled and box 1 is empty, the right blurt is moved into box
            // 1 so the two remaining sounds sit side by side, and 1 s is given for the move.
            if (slot0 != null && slot1 == null && slot2 != null)
            {
                WorldController.BoomBox.ReleaseSlotNoUpdate(slot2);
                WorldController.BoomBox.SetSlotTakenNoUpdate(slot2, 1, false, false);
				yield return GameCoroutineService.WaitForSeconds(1.0f);
			}
            // Each filled box sounds for 0.8 s, quicker than the 1 s used in the intro and in the
            // wrong-answer playback.
            for (int i = 0; i < 3; i++)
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
				bool noLeftArm = false;
				bool noRightArm = false;				
				if (blurt != null)
				{
				    // Only the middle blurt adjusts for a missing neighbour. With only a left
				    // neighbour it sets bNoRightArm and temp float 1.25; with only a right
				    // neighbour it sets bNoLeftArm and 0.75. With both or neither present, both
				    // flags are false and the temp float is left as it was.
				    if (i == 1)
				    {
				        var leftBlurt = WorldController.BoomBox.GetBlurtInSlot(0);
				        var rightBlurt = WorldController.BoomBox.GetBlurtInSlot(2);
				        if (leftBlurt == null || rightBlurt == null)
				        {
				            if (leftBlurt != null)
				            {
				                noRightArm = true;
				                blurt.SetTempFloat(1.25f);
				            }
				            else if(rightBlurt != null)
				            {
				                noLeftArm = true;
				                blurt.SetTempFloat(0.75f);
				            }
				        }

				        blurt.SetAnimatorBool("bNoLeftArm", noLeftArm);
				        blurt.SetAnimatorBool("bNoRightArm", noRightArm);

                    }

					blurt.PlayLinkAnimation(true);


                }

			}

			// WaLevel is 0 only when no wrong submit was made this round; in that case the blurts
			// in slots 3 to 5 hop off.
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
			// The chorus plays the target word, with the key WordFormat followed by the word,
			// while each box blurt jumps with phoneme a and its light on. The lights go off 1.75 s
			// later.
			PlaySound(Settings.BlurtChorusKeys.WordFormat + PlayerDataService.CurrentCorrectWord);
			for (int i = 0; i < 3; i ++)
			{
				var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
				if (blurt != null)
				{
					blurt.Phoneme = "a";
					blurt.PlayExpression(BlurtExpression.PhonemeJump);
					WorldController.BoomBox.EnableBoxLight(i);
				}
			}

            yield return GameCoroutineService.WaitForSeconds(1.75f);
            for (int i = 0; i < 3; i++)
            {
                if (WorldController.BoomBox.GetBlurtInSlot(i) != null)
                {
                    WorldController.BoomBox.DisableBoxLight(i);
                }
            }
            yield return GameCoroutineService.WaitForSeconds(1f);

            if (WaLevel == 0)
			{
				// The HitIt line and its 1 s wait play only on a first-try answer.
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.HitIt);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));
			}

            for (int i = 0; i < 3; i ++)
            {
                var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
                if (blurt != null)
                {
                    blurt.PlayExpression(BlurtExpression.Celebration);
                }
            }

            // The card text is shown here only after the first round; RoundNumber 0 leaves it as
            // it is.
            if (RoundNumber != 0)
            {
                WorldController.WordCard.CardShowText();
            }

            if (WaLevel == 0)
            {
                // Playspeakers(true) returns a length that a separate coroutine uses to stop the
                // speakers, while this sequence waits a fixed 3.5 s.
                float soundLength = WorldController.BoomBox.Playspeakers(true);
                GameAudioService.Play(Settings.CardSfxKeys.CardSfxFormat + PlayerDataService.CurrentCorrectWord);
                GameCoroutineService.Run(StopSpeakersAfterDelay(soundLength));
                yield return GameCoroutineService.WaitForSeconds(3.5f);
			}
            // StopVibrate runs on both paths, whether or not the speakers were started above.
            WorldController.BoomBox.StopVibrate();
            // The full-credit path earns the card, runs the blurt transitions with the shared
            // variation (after setting the middle blurt's temp float back to 1) and plays the
            // narration.
            if (WaLevel == 0)
            {          
                WorldController.SoundSheet.EarnWordCard(PlayerDataService.CurrentCorrectWord);
                for (int i = 0; i < 3; i ++)
				{
					var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
                    if (blurt != null)
                    {
                        if (i == 1)
                        {
                            blurt.SetTempFloat(1f);
                        }
                        blurt.TransitionVariation = transitionVariation;
                        blurt.Transition();
                    }
				}

                yield return GameCoroutineService.WaitForSeconds(1.6f);
                WorldController.WordCard.CardTransition(transitionVariation);
                if (RoundNumber != 0)
                {
                    yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.YouveEarnedThisWordCard);
                    yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));
                    // After the first round a random Congrats entry is picked. RoundNumber 0
                    // always uses Congrats[3], so Congrats must hold at least four entries.
                    PlaySound(Settings.NarratorVoKeys.Congrats[UnityEngine.Random.Range(0, Settings.NarratorVoKeys.Congrats.Length)]);
                }
                else
                {
                    yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.YouveEarnedYourFirstWordCard);
                    yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));
                    PlaySound(Settings.NarratorVoKeys.Congrats[3]);
                }
                // Door and tray close with the exit sound, and 2.5 s is given before the cleanup.
                WorldController.BoomBox.OpenMainDoor(false);
                WorldController.BoomBox.OpenTray(false);
                GameAudioService.Play(Settings.SfxKeys.ExitCorrect);
                yield return GameCoroutineService.WaitForSeconds(2.5f);
                // After the first round the blurts are reset here, with one frame given before
                // their link animations are turned off, and the practice tutorial on the sound
                // sheet is awaited. AfterCaCleanup is then passed true so it does not reset them
                // again.
                if (RoundNumber == 0)
                {
					WorldController.BoomBox.FreeUpSlotsAndBlurts();
					WorldController.SetupDefaultBlurts(true, true);
					WorldController.BoomBox.ResetBlurtPositions(true, true);
					WorldController.WordCard.Reset();
					yield return 0;
					for (int i = 0; i < 7; i++)
					{
						var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
						if (blurt != null)
						{
							blurt.PlayLinkAnimation(false);
						}
					}
					yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.SoundSheet.PracticeTutorialSequence(), Settings.CoreGameCoroutineTag));
				}
				// This path always counts as passed, because AfterCaCleanup finishes with
				// SharedCaCleanup(true).
				GameCoroutineService.Run(AfterCaCleanup(RoundNumber == 0), Settings.CoreGameCoroutineTag);
			}
			else
			{
				// A correct answer after any wrong submit this round takes ForcedCaCleanup, which
				// ends the round with passed false.
				GameCoroutineService.Run(ForcedCaCleanup(), Settings.CoreGameCoroutineTag);
            }
        }
        /// <summary>
        /// Runs beside CorrectAnswerSequence and stops the speakers after the length Playspeakers
        /// reported.
        /// </summary>
        IEnumerator<float> StopSpeakersAfterDelay(float timeToWait)
        {
            yield return GameCoroutineService.WaitForSeconds(timeToWait);
            WorldController.BoomBox.Playspeakers(false);
        }


		/// <summary>
		/// Incorrect answer sequence.
		/// </summary>
		IEnumerator<float> IncorrectAnswerSequence()
		{
		    // Each wrong submit adds one to WaLevel, and that value picks the feedback below.
		    // Level 1 resets the blurts and restarts the prompts, level 2 also plays back the
		    // sounds in the box, and level 3 guides the player through removing the wrong blurt. A
		    // WaLevel above 3 matches no branch, so only the idle reset at the end runs.
		    ScoreService.AddWrongAttempt();
			KillInactivitySequence();
			// WaLevel is raised before the feedback events below read it, so the first wrong
			// submit logs level 1.
			WaLevel++;
			var eventData = new SoundBlasterAttemptDataPayload();
			eventData.SelectedPhonemes = WorldController.BoomBox.GetAllBlurtStrings(false);
            ScoreService.AddAnswered(eventData);
            yield return GameCoroutineService.WaitForSeconds(0.5f);
			for (int i = 0; i < 3; i++)
			{
				var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
				if (blurt != null)
				{
					WorldController.BoomBox.PlayBlurtPhoneme(i, false);
					blurt.PlayExpression(BlurtExpression.PhonemeJump);
                    WorldController.BoomBox.EnableBoxLight(i);
					yield return GameCoroutineService.WaitForSeconds(1f);
					WorldController.BoomBox.DisableBoxLight(i);
				}
			}
			// Playspeakers(true, false) runs for 1 s and is then stopped, before the gasp.
			WorldController.BoomBox.Playspeakers(true, false);
			yield return GameCoroutineService.WaitForSeconds(1f);
		    WorldController.BoomBox.Playspeakers(false);
            PlaySound(Settings.BlurtEmoteKeys.Gasp);
			// GetAllBlurtsShuffle gives the blurts in a shuffled order, and their expressions
			// start 0.15 s apart.
			foreach (var blurt in WorldController.BoomBox.GetAllBlurtsShuffle())
            {
                blurt.PlayExpression(BlurtExpression.Aghast);
				yield return GameCoroutineService.WaitForSeconds(0.15f);
			}
			yield return GameCoroutineService.WaitForSeconds(0.5f);

			if (WaLevel == 1)
			{	
				// Feedback event names are WAF_ followed by the voice key of the main line of that
				// level.
				var feedbackEvent = new FeedbackEvent("WAF_" + Settings.NarratorVoKeys.ThoseSoundsDontMakeTheWord, WaLevel);
				LearningAnalyticsService.AddAnalyticsEvent(feedbackEvent);
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.Oops);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.ThoseSoundsDontMakeTheWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));
				WorldController.WordCard.Wiggle();
				PlaySound(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));
                PlaySound(Settings.BlurtEmoteKeys.Awww);
                foreach (var blurt in WorldController.BoomBox.GetAllBlurtsShuffle())
                {
                    blurt.PlayExpression(BlurtExpression.Disappointed);
                    yield return GameCoroutineService.WaitForSeconds(0.15f);
                }
                yield return GameCoroutineService.WaitForSeconds(1.5f);
                yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.TryAgain);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.5f));
				// Checks every slot index up to BlurtSlots.Length. Blurts away from their HomeSlot
				// jump before ResetBlurtsBackToHome sends them back; at index 3 the jump also
				// needs a SlotOccupied of 2 or less.
				for (int i = 0; i < WorldController.BoomBox.BlurtSlots.Length; i++)
				{
					var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
					if (blurt != null)
					{
						if (i != 3 || blurt.SlotOccupied <= 2)
						{
							if (blurt.SlotOccupied != blurt.HomeSlot)
							{
								blurt.PlayExpression(BlurtExpression.PhonemeJump);
							}
						}
					}
				}
				yield return GameCoroutineService.WaitForSeconds(0.4f);
				// ResetBlurtsBackToHome runs under the core tag and is awaited before any input is
				// given back.
				yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.ResetBlurtsBackToHome(0.02f, true), Settings.CoreGameCoroutineTag));
                WorldController.AllowBlurtInput(true);
                WorldController.WordCard.EnableClicking(true);
                DoneButtonLocked = false;
                // Level 1 starts again the same drag reminder that the round opened with.
                StartInactivitySequence(Wa0Sequence, 0f, "WA0Sequence");
			}
			else if (WaLevel == 2)
			{
				var feedbackEvent = new FeedbackEvent("WAF_" + Settings.NarratorVoKeys.TheSoundsWeStartedWithWere, WaLevel);
				LearningAnalyticsService.AddAnalyticsEvent(feedbackEvent);
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.UhOh);
                yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));
                PlaySound(Settings.BlurtEmoteKeys.Awww);
                foreach (var blurt in WorldController.BoomBox.GetAllBlurtsShuffle())
                {
                    blurt.PlayExpression(BlurtExpression.Disappointed);
                    yield return GameCoroutineService.WaitForSeconds(0.15f);
                }
                yield return GameCoroutineService.WaitForSeconds(1.5f);
                for (int i = 0; i < WorldController.BoomBox.BlurtSlots.Length; i++)
				{
					var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
					if (blurt != null)
					{
						if (i !=3 || blurt.SlotOccupied <= 2)
						{
							if (blurt.SlotOccupied != blurt.HomeSlot)
							{
								blurt.PlayExpression(BlurtExpression.PhonemeJump);
							}
						}
					}
				}
				yield return GameCoroutineService.WaitForSeconds(0.4f);
				yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.ResetBlurtsBackToHome(0.02f, true), Settings.CoreGameCoroutineTag));
				// After the blurts are back home, each filled box is sounded for 1 s so the player
				// hears the original sounds.
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.TheSoundsInTheBoxAre);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));
				for (int i = 0; i < 3; i++)
				{
					var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
					if (blurt != null)
					{
                        WorldController.BoomBox.PlayBlurtPhoneme(i, false);
                        blurt.PlayExpression(BlurtExpression.PhonemeJump);
                        WorldController.BoomBox.EnableBoxLight(i);
                        yield return GameCoroutineService.WaitForSeconds(1f);
                        WorldController.BoomBox.DisableBoxLight(i);
					}
				}


				// Level 2 switches to Wa2SubmitPrompt, which adds the emphasized card word and box
				// lights, then gives blurt and card input back and unlocks the done button.
				StartInactivitySequence(Wa2SubmitPrompt, 0f, "WA2Prompt");
                WorldController.AllowBlurtInput(true);
                WorldController.WordCard.EnableClicking(true);
                DoneButtonLocked = false;
			}
			else if (WaLevel == 3)
			{	
				var feedbackEvent = new FeedbackEvent("WAF_" + Settings.NarratorVoKeys.UhOh, WaLevel);
				LearningAnalyticsService.AddAnalyticsEvent(feedbackEvent);
				yield return WorldController.WaitUntilSoundDone (Settings.NarratorVoKeys.UhOh);
                yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));
                PlaySound(Settings.BlurtEmoteKeys.Awww);
                foreach (var blurt in WorldController.BoomBox.GetAllBlurtsShuffle())
                {
                    blurt.PlayExpression(BlurtExpression.Disappointed);
                    yield return GameCoroutineService.WaitForSeconds(0.15f);
                }
                yield return GameCoroutineService.WaitForSeconds(1.5f);
                for (int i = 0; i < WorldController.BoomBox.BlurtSlots.Length; i++)
                {
                    var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
                    if (blurt != null)
                    {
                        if (i !=3 || blurt.SlotOccupied <= 2)
                        {
                            if (blurt.SlotOccupied != blurt.HomeSlot)
                            {
                                blurt.PlayExpression(BlurtExpression.PhonemeJump);
                            }
                        }
                    }
                }
                yield return GameCoroutineService.WaitForSeconds(0.4f);
                yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.ResetBlurtsBackToHome(0.02f, true), Settings.CoreGameCoroutineTag));
                yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.HereAreTheSoundsInTheWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2.5f));
				WorldController.WordCard.Wiggle();
				yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));
				for (int i = 0; i < 3; i++)
				{
					var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
					// Only the sounds that belong in the word are played: every filled box whose
					// phoneme is not WrongBlurtString.
					if (blurt != null && blurt.Phoneme != WrongBlurtString)
					{
						WorldController.BoomBox.PlayBlurtPhoneme(i, false);
                        blurt.PlayExpression(BlurtExpression.PhonemeJump);
						WorldController.BoomBox.EnableBoxLight(i);
						yield return GameCoroutineService.WaitForSeconds(1f);
						WorldController.BoomBox.DisableBoxLight(i);
					}
				}
				yield return GameCoroutineService.WaitForSeconds(0.5f);
				yield return WorldController.WaitUntilSoundDone (Settings.NarratorVoKeys.ButThe);
                yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.25f));
                // When the lookup fails, the phoneme is logged and every step below that uses the
                // wrong blurt is skipped.
                var wrongBlurt = WorldController.BoomBox.GetBlurtByPhoneme(WrongBlurtString);
                if (wrongBlurt != null)
                {
                    WorldController.BoomBox.PlayBlurtPhoneme(wrongBlurt.SlotOccupied, false);
                    wrongBlurt.PlayExpression(BlurtExpression.PhonemeJump);

                    WorldController.BoomBox.EnableBoxLight(wrongBlurt.SlotOccupied);
                    yield return GameCoroutineService.WaitForSeconds(1f);
                    WorldController.BoomBox.DisableBoxLight(wrongBlurt.SlotOccupied);
                }
                else
                {
                    Debug.Log("Couldnt find the blurt with the phoneme " + WrongBlurtString);
                }

                yield return WorldController.WaitUntilSoundDone (Settings.NarratorVoKeys.IsNotASoundInTheWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2.5f));
				WorldController.WordCard.Wiggle();
				yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));

                // When the lookup above returned null, this line and the hand tween, drag gate
                // and input calls below are skipped.
                if (wrongBlurt != null)
                {
                    wrongBlurt.PlayExpression(BlurtExpression.Aghast);
                }

                yield return GameCoroutineService.WaitForSeconds(1f);
				yield return WorldController.WaitUntilSoundDone (Settings.NarratorVoKeys.DragThisSoundOutOfTheBox);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));
                if (wrongBlurt != null)
                {
                    WorldController.HelpingHand.TweenFromTo(wrongBlurt.CenterPosition, WorldController.BoomBox.BlurtSlots[4].position, 0.5f);
                    WorldController.AllowSpecificBlurtInput(true, wrongBlurt);
                }
                // Checks every frame until the wrong blurt leaves the answer boxes (slot 3 or
                // more). When no blurt was found, the loop ends at once.
                while (wrongBlurt != null && wrongBlurt.SlotOccupied < 3)
                {
                    yield return 0;
                }
                WorldController.HelpingHand.Hide();
                if (wrongBlurt != null)
                {
                    WorldController.AllowSpecificBlurtInput(false, wrongBlurt);
                }
                // The inactivity sequence is killed after the drag, so no reminder voice plays
                // over the checkmark instruction.
                KillInactivitySequence();
				yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.TapTheCheckmarkButton);
				yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.5f));
				// Level 3 ends with the hand on the checkmark and the done button both unlocked
				// and enabled.
				WorldController.HelpingHand.Show(WorldController.BoomBox.HelpingHandCheckMarkDummy.position);
				DoneButtonLocked = false;
				WorldController.SetSubmitButtonEnabled(true);
			}
            // Runs after whichever branch ran, without a tag, and sets each blurt back to idle
            // 0.15 s apart.
            GameCoroutineService.Run(SetBlurtsIdle());
        }

		/// <summary>
		/// Sets the blurts back to their idle state.
		/// </summary>
		IEnumerator<float> SetBlurtsIdle()
		{
			foreach (var blurt in WorldController.BoomBox.GetAllBlurtsShuffle())
			{
				blurt.PlayExpression(BlurtExpression.Idle);
				yield return GameCoroutineService.WaitForSeconds(0.15f);
			}
		}
       
		/// <summary>
		/// Called when the round is restarted because they scaffolded to the max WA level.
		/// </summary>
		IEnumerator<float> ForcedCaCleanup()
		{
			// Runs after a correct answer that came after a wrong submit. Link animations stop on
			// slots 0 to 6, and the middle blurt's temp float goes back to 1 before the card goes
			// down.
			for (int i = 0; i < 7; i++)
			{
				var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
				if (blurt != null)
				{
					blurt.PlayLinkAnimation(false);
				}
			}
			var tempBlurt = WorldController.BoomBox.GetBlurtInSlot(1);
			if (tempBlurt != null)
			{
				tempBlurt.SetTempFloat(1f);
			}
			WorldController.WordCard.CardDown();
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.LetsTryAnotherOne);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));
			PlaySound(Settings.SfxKeys.ExitAww);
			// Goes from slot 5 down to 0, and each filled slot hops off, passing true for the
			// answer boxes 0 to 2. Each box index adds 0.2 s, and reaching index 3 closes the tray
			// with a 0.2 s pause between the slots above 2 and the boxes.
			for (int i = 5; i >= 0; i--)
			{
				var blurt = WorldController.BoomBox.GetBlurtInSlot(i);
				if (blurt != null)
				{
					blurt.PlayWAHopOff(i<3, false);
				}
				if (i < 3)
				{
					yield return GameCoroutineService.WaitForSeconds(0.2f);
				}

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
			// Slots and blurts are reset, the button is turned off and the moving and step sounds
			// are stopped before the shared cleanup runs with passed false.
			WorldController.BoomBox.FreeUpSlotsAndBlurts();
			WorldController.SetupDefaultBlurts(true, true);
			WorldController.BoomBox.SetButtonEnabled(false);
            WorldController.BoomBox.ResetBlurtPositions(true, true);
            GameAudioService.Stop(Settings.SfxKeys.BlurtsMoving ,false);
			GameAudioService.Stop(Settings.SfxKeys.BlurtStep, false);
			GameCoroutineService.Run(SharedCaCleanup(false));
		}

        /// <summary>
        /// Called after the round is done, just sets some stuff up for the next round and calls the shared cleanup.
        /// </summary>
		IEnumerator<float> AfterCaCleanup(bool blurtsAlreadyHidden = false)
		{
			// Passed true when the caller has already reset the blurts (first round and bonus
			// round). Otherwise it frees the slots, sets up the default blurts, positions them,
			// waits one frame and then turns off link animations on slots 0 to 6. It always
			// finishes with SharedCaCleanup(true).
			if (!blurtsAlreadyHidden)
			{
				WorldController.BoomBox.FreeUpSlotsAndBlurts();
				WorldController.SetupDefaultBlurts(true, true);
				WorldController.BoomBox.SetButtonEnabled(false);
				WorldController.BoomBox.ResetBlurtPositions(true, true);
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
			GameCoroutineService.Run(SharedCaCleanup(true));

		}

        /// <summary>
        /// The shared logic between the two cleanups.
        /// </summary>
		IEnumerator<float> SharedCaCleanup(bool passed)
		{
		    // Logs the round end: milliseconds since _roundStartTime, pass as 1 or 0, scaffolding
		    // when WaLevel is above 0, and attempts as WaLevel + 1, so two wrong submits and then
		    // a right one give 3.
		    var roundEndEvent = new RoundEndEvent((long)((Time.time - _roundStartTime) * 1000f), passed ? 1 : 0, "gameplay_round", System.Guid.NewGuid().ToString(), RoundNumber);
            roundEndEvent.SetUsedScaffolding(WaLevel>0);
            roundEndEvent.SetAttempts(WaLevel+1);
            LearningAnalyticsService.AddAnalyticsEvent(roundEndEvent);
            ScoreService.PopulateEndActivityRoundData();
            // The level ends when this was the last round (index 7 of 8 rounds gives 8 >= 8) or
            // when the sound sheet has all of its words earned. The sound round sequence is
            // awaited before GameEnd.
            if (PlayerDataService.CurrentRoundIndex + 1 >=
                PlayerDataService.RoundsCountInLevel || WorldController.SoundSheet.WordsEarnedAtMax())
            {
                WorldController.WordCard.Reset();
                yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.SoundSheet.SoundRoundSequence(), Settings.CoreGameCoroutineTag));
                GameEnd(new GameEndedEventArgs(GameEndType.LevelComplete));
            }
            else
            {
                // KeepGoing is checked against RoundNumber before it is raised, and only for
                // passed rounds.
                if (RoundNumber % 2 == 0 && passed)
                {
                    PlaySound(Settings.NarratorVoKeys.KeepGoing);
                }
                // Prepares the next round: RoundNumber goes up, the blurts in use are discarded,
                // the done button and card are locked, and WaLevel goes back to 0 so the next
                // submit counts as a first try.
                RoundNumber++;
                WorldController.DiscardBlurtsInUse();
                DoneButtonLocked = true;
                WorldController.WordCard.EnableClicking(false);
                WorldController.SetSubmitButtonEnabled(false);
                WaLevel = 0;
                GameCoroutineService.Run(StartNextRound(), WorldController.Settings.CoreGameCoroutineTag);
            }
		}

		/// <summary>
		/// Stops/starts the submit button sequence.
		/// </summary>
		/// <param name="kill">Whether to stop/start.</param>
		public void SubmitButtonSequenceExecutor(bool kill = false)
		{
			// With kill false, the done-button reminder starts 3 s out. With kill true, its voices
			// stop and the inactivity sequence that ran before it starts again.
			if (!kill)
			{
				StartInactivitySequence(SubmitButtonSequence, 3f, "SubmitButtonSequence");
				return;
			}
			KillSubmitButtonSequence();
            StartPreviousInactivitySequence();
        }

		/// <summary>
		/// Plays the submit button sequence at the inputted delay.
		/// </summary>
		/// <param name="startDelay">The delay to wait before running.</param>
		IEnumerator<float> SubmitButtonSequence(float startDelay)
		{
		    // KillSubmitButtonSequence is set as CurrentKillMethod before any wait. Starting from
		    // 3 s, GetNewStartDelay gives delays of 10, 20, 30 and 30.
		    CurrentKillMethod = KillSubmitButtonSequence;
            yield return GameCoroutineService.WaitForSeconds(startDelay);
            if (startDelay > 0f)
            {
                var inactivePromptEvent = new InactivityPromptEvent("IP_" + Settings.NarratorVoKeys.IfYouThinkThisSound , (long)((Time.time - CurrentDelay) * 1000f));
                LearningAnalyticsService.AddAnalyticsEvent(inactivePromptEvent);
            }
            yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.IfYouThinkThisSound);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.4f));
			// A blurt on the shelf gets the attraction expression; when none is found, this is
			// only logged.
			var blurt = WorldController.BoomBox.FindBlurtOnShelf();
			if (blurt != null)
			{
				blurt.PlayExpression(BlurtExpression.Attraction);
			}
			else
			{
				Debug.Log("Blurt was empty");
			}

			yield return GameCoroutineService.WaitForSeconds(0.5f);
            yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.DoesNotBelongInTheWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));
			WorldController.WordCard.Wiggle();
			yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.TapTheCheckmarkButton);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1.5f));
            // Runs itself again under CurrentInactivityTag with the next delay, so it repeats
            // until it is killed.
            GameCoroutineService.Run(SubmitButtonSequence(GetNewStartDelay(startDelay)), CurrentInactivityTag);
        }

        /// <summary>
        /// Maps the last reminder delay to the next one: 0 or 3 gives 10, 10 gives 20, and anything
        /// else gives 30, so the reminders settle at 30 s apart. Exact float comparison works
        /// because only these literal values are ever passed back in.
        /// </summary>
        float GetNewStartDelay(float delay)
        {
            if (delay == 0)
            {
                return 10f;
            }
            else if (delay == 3f)
            {
                return 10f;
            }
            else if (delay == 10f)
            {
                return 20f;
            }
            return 30f;
        }

        /// <summary>
        /// Plays the drag reminder sequences.
        /// </summary>
        /// <param name="startDelay">How long to delay before starting.</param>
        IEnumerator<float> Wa0Sequence(float startDelay)
		{
		    // Wa0KillMethod is set as CurrentKillMethod before the wait, so the kill hook matches
		    // this reminder's voices.
		    CurrentKillMethod = Wa0KillMethod;
            yield return GameCoroutineService.WaitForSeconds(startDelay);
            if (startDelay > 0f)
            {
                var inactivePromptEvent = new InactivityPromptEvent("IP_" + Settings.NarratorVoKeys.WhichSoundDoesNotBelongInTheWord, (long)((Time.time - CurrentDelay) * 1000f));
                LearningAnalyticsService.AddAnalyticsEvent(inactivePromptEvent);
            }
            yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.WhichSoundDoesNotBelongInTheWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(3f));
			WorldController.WordCard.Wiggle();
			yield return WorldController.WaitUntilSoundDone(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(1f));
			yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.DragItOutOfTheBox);
        	yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));

            // The same steps as GetNewStartDelay, written out here: 0 or 3 gives 10, 10 gives 20,
            // and anything else gives 30.
            float newStartDelay = 0f;
            if (startDelay == 3f || startDelay == 0f)
            {
                newStartDelay = 10f;
            }
            else if (startDelay == 10f)
            {
                newStartDelay = 20f;
            }
            else
            {
                newStartDelay = 30f;
            }
            
            GameCoroutineService.Run(Wa0Sequence(newStartDelay), CurrentInactivityTag);
        }

        /// <summary>
        /// Stops the three voices Wa0Sequence plays.
        /// </summary>
        void Wa0KillMethod()
        {
		    GameAudioService.Stop(Settings.NarratorVoKeys.WhichSoundDoesNotBelongInTheWord);
		    GameAudioService.Stop(Settings.NarratorVoKeys.DragItOutOfTheBox);
		    GameAudioService.Stop(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
        }

        /// <summary>
        /// Stops the four voices SubmitButtonSequence plays.
        /// </summary>
        void KillSubmitButtonSequence()
        {
            GameAudioService.Stop(Settings.NarratorVoKeys.IfYouThinkThisSound);
            GameAudioService.Stop(Settings.NarratorVoKeys.DoesNotBelongInTheWord);
            GameAudioService.Stop(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
            GameAudioService.Stop(Settings.NarratorVoKeys.TapTheCheckmarkButton);
        }

        /// <summary>
        /// Wa2 reminder sequence.
        /// </summary>
        /// <param name="startDelay">How long to delay before starting.</param>
        IEnumerator<float> Wa2SubmitPrompt(float startDelay)
		{
		    // The steps differ from GetNewStartDelay: 0 gives 10, 10 gives 20, and anything else,
		    // 3 included, gives 30.
		    CurrentKillMethod = Wa2KillMethod;
            yield return GameCoroutineService.WaitForSeconds(startDelay);
            if (startDelay > 0f)
            {
                var inactivePromptEvent = new InactivityPromptEvent("IP_" + Settings.NarratorVoKeys.WhichSoundDoYouNeedToTakeAwayToMakeTheWord, (long)((Time.time - CurrentDelay) * 1000f));
                LearningAnalyticsService.AddAnalyticsEvent(inactivePromptEvent);
            }
            yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.WhichSoundDoYouNeedToTakeAwayToMakeTheWord);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(3.5f));
            // Box lights stay on during the emphasized word; Wa2KillMethod also turns them off, so
            // stopping the reminder in between does not leave them lit.
            WorldController.BoomBox.EnableAllBoxLights();
			WorldController.WordCard.Wiggle();
			// The emphasized key is built with string.Format on CardVoFormatEmphasized, while the
			// plain card key is built by joining strings.
			yield return WorldController.WaitUntilSoundDone(string.Format(Settings.CardVoKeys.CardVoFormatEmphasized, PlayerDataService.CurrentCorrectWord));
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));
            WorldController.BoomBox.DisableAllBoxLights();
            yield return WorldController.WaitUntilSoundDone(Settings.NarratorVoKeys.DragOneSoundOutOfTheBox);
			yield return GameCoroutineService.WaitUntilDone(WorldController.WaitForAdditionalTime(2f));

            float newStartDelay = 0f;
            if (startDelay == 0f)
            {
                newStartDelay = 10f;
            }
            else if (startDelay == 10f)
            {
                newStartDelay = 20f;
            }
            else
            {
                newStartDelay = 30f;
            }
            GameCoroutineService.Run(Wa2SubmitPrompt(newStartDelay), CurrentInactivityTag);
        }

        /// <summary>
        /// Stops Wa2SubmitPrompt's voices, including both forms of the card key, and switches off
        /// any box lights it left on.
        /// </summary>
        void Wa2KillMethod()
        {
		    GameAudioService.Stop(Settings.NarratorVoKeys.WhichSoundDoYouNeedToTakeAwayToMakeTheWord);
		    GameAudioService.Stop(Settings.CardVoKeys.CardVoFormat + PlayerDataService.CurrentCorrectWord);
		    GameAudioService.Stop(string.Format(Settings.CardVoKeys.CardVoFormatEmphasized, PlayerDataService.CurrentCorrectWord));
		    GameAudioService.Stop(Settings.NarratorVoKeys.DragOneSoundOutOfTheBox);
            WorldController.BoomBox.DisableAllBoxLights();
        }

		/// <summary>
		/// Bonus card round, with no lever and no answer. The card shows bonus, the bonus card is
		/// earned, the current blurt strings are recorded as the answer, and after the bonus
		/// tutorial AfterCaCleanup(true) ends the round as passed.
		/// </summary>
		IEnumerator<float> RepeatGoalsLevelBonusSequence()
		{
			KillInactivitySequence();
            WorldController.BoomBox.ResetBlurtPositions(false, false);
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

			var eventData = new SoundBlasterAttemptDataPayload();
			eventData.SelectedPhonemes = WorldController.BoomBox.GetAllBlurtStrings(false);
            ScoreService.AddAnswered(eventData);
            WorldController.WordCard.Reset();
            yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WorldController.SoundSheet.BonusTutorialSequence(), Settings.CoreGameCoroutineTag));
            GameCoroutineService.Run(AfterCaCleanup(true), Settings.CoreGameCoroutineTag);
		}

		/// <summary>
		/// Unity calls OnDestroy when the component is destroyed, so the coroutines are stopped
		/// through Dispose.
		/// </summary>
		void OnDestroy()
		{
			Dispose();
		}

		/// <summary>
		/// Clean up function.
		/// </summary>
		public override void Dispose()
		{
			// After the base cleanup, kills the coroutines under the core tag, the current
			// inactivity tag and HelpingHandFollow; coroutines started without a tag are not named
			// here.
			base.Dispose();
			GameCoroutineService.KillAll(Settings.CoreGameCoroutineTag);
			GameCoroutineService.KillAll(CurrentInactivityTag);
            GameCoroutineService.KillAll("HelpingHandFollow");
		}
	}
}
