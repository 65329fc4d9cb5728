/*
 * Runs level-one rounds in which a target word either shares the anchor word's sound and is
 * dragged to a flipper trigger to join the chain, or does not and is dragged to the slime seat.
 * Each round is a chain of coroutines. RoundIntroSequence stages the blurts and the launch tube,
 * CommonIntro starts the tutorial or regular intro, and WA1Sequence and the inactivity promises
 * give staged help. CorrectAnswerSequence plays the ending, logs analytics and advances the
 * indexes. Blurts sit in GamePlayBlurts at BlurtGroupIndex * 5 plus an offset, and slot 0 of each
 * group is the anchor.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using CYDAVIK.Mastery.Reading.SlimeTime.GameData;
using CYDAVIK.Mastery.Reading.SlimeTime.Inactivity;
using CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.CoroutineServices.V1;
using DG.Tweening;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Gameplay
{
	/// <summary>
	/// Level-one controller built on SlimeTimeGameplayControllerBase, which supplies the services,
	/// the blurt and trigger indexes, WALevel and _lastAnchorWord used throughout.
	/// </summary>
	internal class LevelOneGameplayController : SlimeTimeGameplayControllerBase
	{
		/// <summary>
		/// Blurts staged since the last anchor-word change. RoundIntroSequence recreates it when
		/// the set changes and appends to it on each later round of the set. PlayBlurtWord,
		/// KillLookAtAfterDelay and the look-at, reset and stop-speaking helpers all iterate it, so
		/// they rely on a set change having created it first.
		/// </summary>
		private List<IBlurtController> roundBlurts;

		/// <summary>
		/// Counts tutorial rounds started, and StartRoundIntro subtracts it from CurrentRoundIndex
		/// for analytics. For example, after tutorial rounds at indices 0 and 1, round index 2 is
		/// reported as gameplay round 0.
		/// </summary>
		private int _numOfTutorialRoundsDone;

		/// <summary>
		/// Stages the blurts for a round and lifts them into the launch tube. On an anchor-word
		/// change it clears the previous set, after an exit animation unless this is round 0, moves
		/// to the next group of five blurts and stages both the anchor and the first target.
		/// Otherwise it stages only the next target of the current group. It ends with the lever
		/// unlocked and the helping hand on it, so play continues from the player's lever pull.
		/// </summary>
		protected override IEnumerator<float> RoundIntroSequence()
		{
			// Gameplay blurts ignore input while staging, and the intro methods switch it back on
			// once their narration is done.
			WorldController.SetGameplayBlurtsToAcceptInput(false);
			WorldController.PinballMachine.SetBool(PinballMachineAnimationNames.Sun_Out_Flag, false);
			if (PlayerDataService.IsBonusRound)
			{
				// The bonus sequence runs alongside this coroutine under the core tag; it is not
				// awaited.
				GameCoroutineService.Run(StartBonusSequence(), Settings.CoreGameCoroutineTag);
			}
			WorldController.SetMainCameraZoomedIn(false);
			yield return GameCoroutineService.WaitForSeconds(0.5f);
			// StartRoundIntro and StartTutorial write _lastAnchorWord, so a different current
			// anchor word means this round starts a new set.
			bool changedSet = _lastAnchorWord != PlayerDataService.CurrentAnchorWord;
			if (changedSet)
			{
				// Round 0 has nothing on the machine yet, so the exit of the previous set is
				// skipped.
				if (PlayerDataService.CurrentRoundIndex != 0)
				{
					if (PlayerDataService.IsRhymingRound)
					{
						yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Letsrhymewithnewwords);
					}
					else if (PlayerDataService.IsAlliterationRound)
					{
						yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Letsplaywithnewwords);
					}
					WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_HalfOpen);
					GameAudioService.Play(Settings.SfxKeys.Swiveldoor);
					GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
					WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.LeftLeverResetTrigger);
					// The right lever is reset only when more than two blurts are chained, the
					// same threshold LaunchBlurtsToChime uses to flip it.
					if (WorldController.ChainedBlurts.Count > 2)
					{
						WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.RightLeverResetTrigger);
					}
					foreach (IBlurtController blurt in WorldController.ChainedBlurts)
					{
						blurt.SetTrigger(BlurtAnimationNames.ExitTrigger);
					}
					// Fixed waits give the exit animations and the door close time to play, since
					// no animator state is checked here.
					yield return GameCoroutineService.WaitForSeconds(4f);
					WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_Close);
					GameAudioService.Play(Settings.SfxKeys.Swiveldoor);
					yield return GameCoroutineService.WaitForSeconds(1f);
				}
				// Each old blurt is detached from any drop target it sits on, with the change
				// tagged USER, and then destroyed before a fresh list is made.
				if (roundBlurts != null)
				{
					foreach (IBlurtController roundBlurt in roundBlurts)
					{
						if (roundBlurt.CurrentTarget != null)
						{
							roundBlurt.CurrentTarget.RemoveBlurt(AnswerChangeEvent.EventType.USER);
						}
						roundBlurt.Destroy();
					}
					roundBlurts = null;
				}
				roundBlurts = new List<IBlurtController>();
				// Advancing BlurtGroupIndex moves to the next five slots of GamePlayBlurts. The
				// target offset restarts at 1 because slot 0 is the anchor. The trigger index
				// restarts at 2 because the anchor's home drop zone is trigger 1. Example: moving
				// from group 1 to group 2 makes slot 10 the anchor and slot 11 the first target.
				BlurtGroupIndex++;
				_targetBlurtIndex = 1;
				_triggerIndex = 2;
				// ChainedBlurts restarts with only the new anchor, and matching targets are added
				// to this chain later.
				WorldController.ChainedBlurts.Clear();
				_blurtsInTube.Clear();
				WorldController.ChainedBlurts.Add(WorldController.GamePlayBlurts[BlurtGroupIndex * 5]);
			}
			else if (PlayerDataService.CurrentRoundIndex != 0 && !PlayerDataService.IsTutorialRound)
			{
				GameAudioService.Play(Settings.NarratorVoKeys.Keepgoing);
			}
			// This round's target is slot BlurtGroupIndex * 5 + _targetBlurtIndex, so group 0 with
			// offset 3 gives slot 3.
			IBlurtController targetBlurt = WorldController.GamePlayBlurts[BlurtGroupIndex * 5 + _targetBlurtIndex];
			IBlurtController blurt0 = null;
			if (changedSet)
			{
				// New set: the anchor enters through door locator 2 and the target through door
				// locator 1. Both are animated as a pair, with count 2 and positions 1 and 0. The
				// anchor's home is trigger 1 and the target's home is shelf 2.
				blurt0 = WorldController.GamePlayBlurts[BlurtGroupIndex * 5];
				blurt0.SetBlurtHidden(false);
				targetBlurt.SetBlurtHidden(false);
				blurt0.SetParent(WorldController.PinballMachine.GetBlurtDoorLocator(2));
				targetBlurt.SetParent(WorldController.PinballMachine.GetBlurtDoorLocator(1));
				blurt0.Transform.localPosition = Vector3.zero;
				targetBlurt.Transform.localPosition = Vector3.zero;
				blurt0.Transform.localRotation = Quaternion.identity;
				targetBlurt.Transform.localRotation = Quaternion.identity;
				blurt0.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);
				blurt0.SetInt(BlurtAnimationNames.BlurtCountInt, 2);
				targetBlurt.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
				targetBlurt.SetInt(BlurtAnimationNames.BlurtCountInt, 2);
				blurt0.HomeLocator = WorldController.PinballMachine.GetBlurtTriggerLocator(1);
				targetBlurt.HomeLocator = WorldController.PinballMachine.GetBlurtShelfLocator(2);
				blurt0.HomeDropZone = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1);
				targetBlurt.HomeDropZone = WorldController.PinballMachine.GetDropTargetByShelfNumber(2);
				roundBlurts.Add(blurt0);
				roundBlurts.Add(targetBlurt);
			}
			else
			{
				// Same set: only the new target enters, alone with count 1 and position 0, and its
				// home is shelf 2. The blurts already staged turn to look at it.
				targetBlurt.SetBlurtHidden(false);
				roundBlurts.Add(targetBlurt);
				targetBlurt.SetParent(WorldController.PinballMachine.GetBlurtDoorLocator(1));
				targetBlurt.Transform.localPosition = Vector3.zero;
				targetBlurt.Transform.localRotation = Quaternion.identity;
				targetBlurt.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
				targetBlurt.SetInt(BlurtAnimationNames.BlurtCountInt, 1);
				targetBlurt.HomeLocator = WorldController.PinballMachine.GetBlurtShelfLocator(2);
				targetBlurt.HomeDropZone = WorldController.PinballMachine.GetDropTargetByShelfNumber(2);
				MakeAllBlurtsLookAt(targetBlurt.FaceTransform, notThisblurt: targetBlurt);
			}
			WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_FullOpen);
			GameAudioService.Play(Settings.SfxKeys.Swiveldoor);
			string doorLayerName = WorldController.PinballMachine.GetPinballMachineAnimString(PinballMachineAnimationNames.DoorLayerName);
			// Polls each frame until the door layer's current state carries the full-open tag, so
			// the blurts leave the door only once it is open.
			while (!WorldController.PinballMachine.IsCurrentTag(PinballMachineAnimationNames.DoorFullOpenTag, doorLayerName))
			{
				yield return 0f;
			}
			// When the anchor is staged, it is reparented to the world and sent to the launch tube
			// before the target, and both are recorded in _blurtsInTube. In a continuing set the
			// amazed emote plays instead.
			if (blurt0 != null)
			{
				blurt0.SetParent(WorldController.WorldControllerTransform);
				blurt0.SetTrigger(BlurtAnimationNames.ToLaunchTubeTrigger);
				_blurtsInTube.Add(blurt0);
			}
			else
			{
				PlayDelayedSound(Settings.SfxKeys.Blurtemoteamazed, 0.5f);
			}
			targetBlurt.SetParent(WorldController.WorldControllerTransform);
			targetBlurt.SetTrigger(BlurtAnimationNames.ToLaunchTubeTrigger);
			_blurtsInTube.Add(targetBlurt);
			WorldController.CameraToLaunch();
			// Movement sound effects run in parallel, with timing arguments that differ between a
			// new pair and a single target.
			GameCoroutineService.Run(BlurtMovementSFX(changedSet ? 1f : 2.25f, changedSet ? 7 : 7, changedSet ? 2 : 1, changedSet ? 0.5f : 0.25f), Settings.CoreGameCoroutineTag);
			// Waits on animator layer 1 of the target until it reaches the ready-to-launch tag
			// before the lever is handed over.
			while (!targetBlurt.IsCurrentTag(BlurtAnimationNames.ReadyToLaunchTag, 1))
			{
				yield return 0f;
			}
			// From here the inactivity state is Knob, the tube lights play and the helping hand
			// points at the lever. Clearing LeverLocked gives the player control.
			GameInactivityService.State = InactivityState.Knob;
			WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.TubeLightsPlayTrigger);
			WorldController.HelpingHand.Show(WorldController.PinballMachine.LeverTransform.position, true);
			LeverLocked = false;
			// Background music starts only on the first round of the level.
			if (PlayerDataService.CurrentRoundIndex == 0)
			{
				Debug.Log("Playing Music - " + Settings.SfxKeys.Bgmusic);
				GameAudioService.Play(Settings.SfxKeys.Bgmusic);
			}
			WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Spring_Pull);
			yield return 0f;
		}

		/// <summary>
		/// Sets the sun-out flag and starts either the tutorial or the regular intro as its own
		/// coroutine under the core tag. This method therefore returns after one frame while the
		/// intro keeps running. The inactivity state is cleared here, and the intro sets it again
		/// later.
		/// </summary>
		protected override IEnumerator<float> CommonIntro()
		{
			ResetBlurtsLookAt();
			WorldController.PinballMachine.SetBool(PinballMachineAnimationNames.Sun_Out_Flag, true);
			if (PlayerDataService.IsTutorialRound)
			{
				GameCoroutineService.Run(StartTutorial(), Settings.CoreGameCoroutineTag);
			}
			else
			{
				GameCoroutineService.Run(StartRoundIntro(), Settings.CoreGameCoroutineTag);
			}
			GameInactivityService.State = InactivityState.None;
			yield return 0f;
		}

		/// <summary>
		/// Seats the anchor and the target, gives them their words, logs the round start and
		/// recites the words. It then opens the target to every allowed drop target. Input comes
		/// back only at the very end, after all the narration.
		/// </summary>
		protected override IEnumerator<float> StartRoundIntro()
		{
			_lastAnchorWord = PlayerDataService.CurrentAnchorWord;
			// The named arguments switch off the done-button update and the answer-change handling
			// for this first seating of both blurts.
			WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.Anchor).AddBlurt(WorldController.GamePlayBlurts[BlurtGroupIndex * 5], updateDoneButton: false, ignoreAnswerChanged: true);
			WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.Shelf1).AddBlurt(WorldController.GamePlayBlurts[BlurtGroupIndex * 5 + _targetBlurtIndex], updateDoneButton: false, ignoreAnswerChanged: true);
			WorldController.GamePlayBlurts[BlurtGroupIndex * 5].SetBlurtWord(PlayerDataService.CurrentAnchorWord);
			WorldController.GamePlayBlurts[BlurtGroupIndex * 5 + _targetBlurtIndex].SetBlurtWord(PlayerDataService.CurrentTargetWord);
			// The round number sent is CurrentRoundIndex minus the tutorial rounds done. The event
			// also records the correct configuration, the shelf options and the starting layout.
			RoundStartEvent roundStartEvent = new RoundStartEvent("gameplay_round", Guid.NewGuid().ToString(), PlayerDataService.CurrentRoundIndex - _numOfTutorialRoundsDone);
			roundStartEvent.SetTargetValue(GetCorrectAnswerConfigurationNonBoss());
			roundStartEvent.SetPossibleChoices(WorldController.PinballMachine.GetShelfConfiguration());
			roundStartEvent.SetShownValue(GetStartingAnswersLevelOne());
			LearningAnalyticsService.AddAnalyticsEvent(roundStartEvent);
			// _roundStartTime is the base for the round duration in milliseconds that
			// CorrectAnswerSequence reports.
			_roundStartTime = Time.time;
			yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Listen);
			WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperLeft);
			// The right flipper attract lights only when TriggerIndex is above 3. At 4 both
			// flippers light while the trigger blurts recite; at 2 only the left lights.
			if (TriggerIndex > 3)
			{
				WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperRight);
			}
			yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnTriggerReciteWords());
			WorldController.PinballMachine.TurnAttractOff(PinballMachine.LightAttracts.FlipperLeft);
			WorldController.PinballMachine.TurnAttractOff(PinballMachine.LightAttracts.FlipperRight);
			yield return GameCoroutineService.WaitForSeconds(0.5f);
			yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnShelfReciteWords());
			// Both flipper lights come on together and the slime seat light after a 1.5 delay.
			// Meanwhile the blurts look at the left flipper and then, at 1.5, at the slime
			// flipper, each look cleared after 0.75, which pairs the question with its two
			// choices.
			WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperLeft, 0f, 0.75f, false);
			WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperRight, 0f, 0.75f, false);
			WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.SlimeSeat, 1.5f, 0.75f, false);
			MakeAllBlurtsLookAt(WorldController.PinballMachine.GetLeftFlipperTransform, null, 0.75f);
			MakeAllBlurtsLookAt(WorldController.PinballMachine.GetSlimeFlipperTransform, 1.5f, 0.75f);
			if (PlayerDataService.IsRhymingRound)
			{
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Doesitrhyme);
			}
			else
			{
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Samestartingsound);
			}
			GameAudioService.Play(Settings.NarratorVoKeys.Orshouldweslime);
			GameInactivityService.State = InactivityState.WA0Idle;
			// The next free trigger and Shelf1 get the big collider type. The anchor may rest only
			// on anchor targets and can only be tapped. The target may go to the next trigger, any
			// of the three shelves or the slime trigger.
			WorldController.PinballMachine.GetDropTargetByTriggerNumber(_triggerIndex).ColliderType = BlurtDropTarget.ColliderTypes.Big;
			WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.Shelf1).ColliderType = BlurtDropTarget.ColliderTypes.Big;
			WorldController.GamePlayBlurts[BlurtGroupIndex * 5].SetTargets(WorldController.PinballMachine.AnchorDropTargets);
			WorldController.GamePlayBlurts[BlurtGroupIndex * 5 + _targetBlurtIndex].SetTargets(WorldController.PinballMachine.GetDropTargetByTriggerNumber(_triggerIndex), WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.Shelf1), WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.Shelf2), WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.Shelf3), WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.SlimeTrigger));
			WorldController.SetGameplayBlurtsToAcceptInput(true);
			WorldController.GamePlayBlurts[BlurtGroupIndex * 5].OnlyAllowTapping = true;
			UnlockJustGameplayInput();
			yield return 0f;
		}

		/// <summary>
		/// Tutorial version of the round intro. It seats the blurts and logs the round like
		/// StartRoundIntro, counts itself in _numOfTutorialRoundsDone and explains the words. When
		/// the words match, the player must tap both blurts before a drag to the next trigger is
		/// shown; when they don't, a drag to the slime trigger is shown at once. It finishes by
		/// unlocking the done button with the helping hand on it.
		/// </summary>
		protected override IEnumerator<float> StartTutorial()
		{
			// Cleared so that the TappedAtLeastOnce checks below count only taps made in this
			// tutorial round.
			WorldController.ResetBlurtsTappedOnceFlag();
			_lastAnchorWord = PlayerDataService.CurrentAnchorWord;
			IBlurtController blurtToDrag = WorldController.GamePlayBlurts[BlurtGroupIndex * 5 + TargetBlurtIndex];
			IBlurtController anchorBlurt = WorldController.GamePlayBlurts[BlurtGroupIndex * 5];
			WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.Anchor).AddBlurt(anchorBlurt, updateDoneButton: false, ignoreAnswerChanged: true);
			WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.Shelf1).AddBlurt(blurtToDrag, updateDoneButton: false, ignoreAnswerChanged: true);
			anchorBlurt.SetBlurtWord(PlayerDataService.CurrentAnchorWord);
			blurtToDrag.SetBlurtWord(PlayerDataService.CurrentTargetWord);
			RoundStartEvent roundStartEvent = new RoundStartEvent("tutorial_round", Guid.NewGuid().ToString(), PlayerDataService.CurrentRoundIndex);
			roundStartEvent.SetTargetValue(GetCorrectAnswerConfigurationNonBoss());
			roundStartEvent.SetPossibleChoices(WorldController.PinballMachine.GetShelfConfiguration());
			roundStartEvent.SetShownValue(GetStartingAnswersLevelOne());
			LearningAnalyticsService.AddAnalyticsEvent(roundStartEvent);
			_roundStartTime = Time.time;
			// Incremented before any wait, so StartRoundIntro's numbering subtracts every tutorial
			// round that has started.
			_numOfTutorialRoundsDone++;
			// When the words match, the blurts are introduced and recited, shelf first and then
			// trigger. Otherwise the same recital is followed by narration that the words don't
			// share the sound, and the target plays its attraction expression.
			if (PlayerDataService.CurrentWordMatches)
			{
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theseblurtseachsayaword);
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Listen);
				yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnShelfReciteWords());
				WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperLeft);
				if (TriggerIndex > 3)
				{
					WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperRight);
				}
				yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnTriggerReciteWords());
				WorldController.PinballMachine.TurnAttractOff(PinballMachine.LightAttracts.FlipperLeft);
				WorldController.PinballMachine.TurnAttractOff(PinballMachine.LightAttracts.FlipperRight);
			}
			else
			{
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Listen);
				yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnShelfReciteWords());
				WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperLeft);
				if (TriggerIndex > 3)
				{
					WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperRight);
				}
				yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnTriggerReciteWords());
				WorldController.PinballMachine.TurnAttractOff(PinballMachine.LightAttracts.FlipperLeft);
				WorldController.PinballMachine.TurnAttractOff(PinballMachine.LightAttracts.FlipperRight);
				if (PlayerDataService.IsRhymingRound)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Dothesewordsallendwiththesamesound);
				}
				else
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Dothesewordsstartwiththesamesound);
				}
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.No);
				blurtToDrag.PlayExpression(BlurtExpression.Attraction);
				if (PlayerDataService.IsRhymingRound)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Hidoesntendwiththesamesoundasgoandtoe);
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Soitdoesntrhyme);
				}
				else if (PlayerDataService.IsAlliterationRound)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Vandoesntstartwiththesamesoundassayandsit);
				}
			}
			WorldController.PinballMachine.GetDropTargetByTriggerNumber(TriggerIndex).ColliderType = BlurtDropTarget.ColliderTypes.Big;
			WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.Shelf1).ColliderType = BlurtDropTarget.ColliderTypes.Big;
			anchorBlurt.SetTargets(WorldController.PinballMachine.AnchorDropTargets);
			// Allowed targets differ by case. A matching target may go to the next trigger or
			// Shelf2, and a non-matching one to Shelf2 or the slime trigger. targetToDropTo is the
			// drop that ends the waits below.
			if (PlayerDataService.CurrentWordMatches)
			{
				blurtToDrag.SetTargets(WorldController.PinballMachine.GetDropTargetByTriggerNumber(TriggerIndex), WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.Shelf2));
			}
			else
			{
				blurtToDrag.SetTargets(WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.Shelf2), WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.SlimeTrigger));
			}
			BlurtDropTarget targetToDropTo = (PlayerDataService.CurrentWordMatches ? WorldController.PinballMachine.GetDropTargetByTriggerNumber(TriggerIndex) : WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.SlimeTrigger));
			if (PlayerDataService.CurrentWordMatches)
			{
				float timeToWait = 0f;
				bool tappedBothForFirstTime = false;
				bool handOnAnchor = false;
				WorldController.SetGameplayBlurtsToAcceptInput(true);
				anchorBlurt.OnlyAllowTapping = true;
				// The prompt coroutine runs under its own tag so that the first tap can kill it
				// and stop its narration.
				GameCoroutineService.Run(TutorialPart1Interupt(), "ST_Part1Interupt");
				bool interrupted = false;
				while (blurtToDrag.CurrentTarget != targetToDropTo)
				{
					// On the first tap of either blurt, the prompt coroutine is killed and its
					// three narrator lines stopped. The hand moves to the anchor if it is still
					// untapped, otherwise to the target.
					if (!interrupted && (anchorBlurt.TappedAtLeastOnce || blurtToDrag.TappedAtLeastOnce))
					{
						interrupted = true;
						GameCoroutineService.KillAll("ST_Part1Interupt");
						GameAudioService.Stop(Settings.NarratorVoKeys.Dotheyendwiththesamesound);
						GameAudioService.Stop(Settings.NarratorVoKeys.Dotheystartwiththesamesound);
						GameAudioService.Stop(Settings.NarratorVoKeys.Taponeachblurttocheck);
						if (!anchorBlurt.TappedAtLeastOnce)
						{
							WorldController.HelpingHand.Show(anchorBlurt.CenterPosition);
						}
						else
						{
							WorldController.HelpingHand.Show(blurtToDrag.CenterPosition);
						}
					}
					// timeToWait runs at 1.5 times real time, so (int)timeToWait changes parity
					// about every 0.67 seconds. While neither blurt is tapped, even bands put the
					// hand on the anchor and odd bands on the target, so it alternates; once one
					// is tapped, the hand settles on the other. Example: at 2.4 the band is even,
					// so an untapped anchor gets the hand.
					timeToWait += Time.deltaTime * 1.5f;
					if (!tappedBothForFirstTime)
					{
						if ((int)timeToWait % 2f == 0f)
						{
							if (!anchorBlurt.TappedAtLeastOnce)
							{
								if (!handOnAnchor)
								{
									WorldController.HelpingHand.Show(anchorBlurt.CenterPosition);
									handOnAnchor = true;
								}
							}
							else if (!blurtToDrag.TappedAtLeastOnce && handOnAnchor)
							{
								WorldController.HelpingHand.Show(blurtToDrag.CenterPosition);
								handOnAnchor = false;
							}
						}
						else if (!blurtToDrag.TappedAtLeastOnce)
						{
							if (handOnAnchor)
							{
								WorldController.HelpingHand.Show(blurtToDrag.CenterPosition);
								handOnAnchor = false;
							}
						}
						else if (!anchorBlurt.TappedAtLeastOnce && !handOnAnchor)
						{
							WorldController.HelpingHand.Show(anchorBlurt.CenterPosition);
							handOnAnchor = true;
						}
					}
					// Once both blurts are tapped, the hand hides and the drag demonstration
					// starts. The loop runs on until the target lands on targetToDropTo.
					if (anchorBlurt.TappedAtLeastOnce && blurtToDrag.TappedAtLeastOnce && !tappedBothForFirstTime)
					{
						tappedBothForFirstTime = true;
						WorldController.HelpingHand.Hide();
						GameCoroutineService.Run(FinishLevelOneTutorialWithHelpingHandDrag(blurtToDrag, targetToDropTo), "ST_HH_Tutorial");
					}
					yield return 0f;
				}
			}
			else
			{
				// In the non-matching tutorial only the target accepts input, and the drag
				// demonstration starts at once.
				blurtToDrag.SetToAcceptInput(true);
				GameCoroutineService.Run(FinishLevelOneTutorialWithHelpingHandDrag(blurtToDrag, targetToDropTo), "ST_HH_Tutorial");
				while (blurtToDrag.CurrentTarget != targetToDropTo)
				{
					yield return 0f;
				}
			}
			// Every tutorial helper tag is killed and every tutorial narrator line stopped,
			// whichever branch ran, so nothing started above keeps playing after the drop.
			GameCoroutineService.KillAll("ST_HH_Tutorial");
			GameCoroutineService.KillAll("ST_DelayedBlurtAttract");
			GameCoroutineService.KillAll("ST_Part1Interupt");
			GameCoroutineService.KillAll("ST_DelayedFlipperAttract");
			GameAudioService.Stop(Settings.NarratorVoKeys.Dragthiswordhere);
			GameAudioService.Stop(Settings.NarratorVoKeys.Theydoendwiththesamesounds);
			GameAudioService.Stop(Settings.NarratorVoKeys.Theydostartwiththesamesound);
			GameAudioService.Stop(Settings.NarratorVoKeys.Sotheyrhyme);
			GameAudioService.Stop(Settings.NarratorVoKeys.Dragthewordthatdoesntrhymetotheslime);
			GameAudioService.Stop(Settings.NarratorVoKeys.Dragthewordthatdoesntstartwiththesamesoundtotheslimeseat);
			GameAudioService.Stop(Settings.NarratorVoKeys.Dotheyendwiththesamesound);
			GameAudioService.Stop(Settings.NarratorVoKeys.Dotheystartwiththesamesound);
			GameAudioService.Stop(Settings.NarratorVoKeys.Taponeachblurttocheck);
			WorldController.PinballMachine.TurnAllAttractsOff();
			blurtToDrag.SetToAcceptInput(false);
			anchorBlurt.SetToAcceptInput(false);
			GameInactivityService.State = InactivityState.None;
			WorldController.HelpingHand.Hide();
			// After a one-second pause, a matching tutorial recites the trigger blurts and the
			// dunk word. Then the check-mark prompt plays, the done button unlocks and the hand
			// points at it.
			yield return GameCoroutineService.WaitForSeconds(1f);
			if (PlayerDataService.CurrentWordMatches)
			{
				yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnTriggerReciteWords());
				yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtOnDunkReciteWord());
			}
			GameAudioService.Play(Settings.NarratorVoKeys.Tapthecheckmark);
			GameInactivityService.State = InactivityState.TapTheCheckMark;
			DoneButtonLocked = false;
			WorldController.PinballMachine.SetButtonEnabled(on: true);
			WorldController.HelpingHand.Show(WorldController.PinballMachine.DoneButtonLocator.position);
			yield return 0f;
		}

		/// <summary>
		/// Asks the rhyme or start-sound question, waits a second and points the hand at the
		/// anchor, or at the target if the anchor was tapped. It then prompts the player to tap
		/// each blurt. StartTutorial kills it by tag on the first tap.
		/// </summary>
		private IEnumerator<float> TutorialPart1Interupt()
		{
			if (PlayerDataService.IsRhymingRound)
			{
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Dotheyendwiththesamesound);
			}
			else if (PlayerDataService.IsAlliterationRound)
			{
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Dotheystartwiththesamesound);
			}
			yield return GameCoroutineService.WaitForSeconds(1f);
			// The blurts are looked up again from the same slots StartTutorial uses, since this
			// coroutine takes no arguments.
			IBlurtController blurtToDrag = WorldController.GamePlayBlurts[BlurtGroupIndex * 5 + TargetBlurtIndex];
			IBlurtController anchorBlurt = WorldController.GamePlayBlurts[BlurtGroupIndex * 5];
			if (!anchorBlurt.TappedAtLeastOnce)
			{
				WorldController.HelpingHand.Show(anchorBlurt.CenterPosition);
			}
			else
			{
				WorldController.HelpingHand.Show(blurtToDrag.CenterPosition);
			}
			GameAudioService.Play(Settings.NarratorVoKeys.Taponeachblurttocheck);
		}

		/// <summary>
		/// Waits a second, plays the drag narration for the round type with delayed attraction cues
		/// on the blurt and its destination light, then tweens the helping hand from the blurt to
		/// the parent of the target's transform. For matching words the narration is awaited before
		/// the hand moves. For non-matching words it plays without waiting, and the slime seat
		/// light comes after 1.75 (rhyming) or 2.25 (alliteration). A round of neither type goes
		/// straight to the tween.
		/// </summary>
		private IEnumerator<float> FinishLevelOneTutorialWithHelpingHandDrag(IBlurtController blurt, BlurtDropTarget target)
		{
			yield return GameCoroutineService.WaitForSeconds(1f);
			if (PlayerDataService.IsRhymingRound)
			{
				if (PlayerDataService.CurrentWordMatches)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theydoendwiththesamesounds);
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Sotheyrhyme);
					GameCoroutineService.Run(DelayedBlurtAttract(blurt, 0.35f), "ST_DelayedBlurtAttract");
					GameCoroutineService.Run(DelayedFlipperAttract(PinballMachine.LightAttracts.FlipperLeft), "ST_DelayedFlipperAttract");
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Dragthiswordhere);
				}
				else
				{
					GameAudioService.Play(Settings.NarratorVoKeys.Dragthewordthatdoesntrhymetotheslime);
					GameCoroutineService.Run(DelayedBlurtAttract(blurt, 0.35f), "ST_DelayedBlurtAttract");
					GameCoroutineService.Run(DelayedFlipperAttract(PinballMachine.LightAttracts.SlimeSeat, 1.75f), "ST_DelayedFlipperAttract");
				}
			}
			else if (PlayerDataService.IsAlliterationRound)
			{
				if (PlayerDataService.CurrentWordMatches)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theydostartwiththesamesound);
					GameCoroutineService.Run(DelayedBlurtAttract(blurt, 0.35f), "ST_DelayedBlurtAttract");
					GameCoroutineService.Run(DelayedFlipperAttract(PinballMachine.LightAttracts.FlipperLeft), "ST_DelayedFlipperAttract");
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Dragthiswordhere);
				}
				else
				{
					GameAudioService.Play(Settings.NarratorVoKeys.Dragthewordthatdoesntstartwiththesamesoundtotheslimeseat);
					GameCoroutineService.Run(DelayedBlurtAttract(blurt, 0.35f), "ST_DelayedBlurtAttract");
					GameCoroutineService.Run(DelayedFlipperAttract(PinballMachine.LightAttracts.SlimeSeat, 2.25f), "ST_DelayedFlipperAttract");
				}
			}
			WorldController.HelpingHand.TweenFromTo(blurt.CenterPosition, target.transform.parent.position, 2f);
			yield return 0f;
		}

		/// <summary>
		/// Plays the attraction expression after the given delay. It runs under its own tag so that
		/// StartTutorial can cancel it.
		/// </summary>
		private IEnumerator<float> DelayedBlurtAttract(IBlurtController blurt, float timeToWait)
		{
			yield return GameCoroutineService.WaitForSeconds(timeToWait);
			blurt.PlayExpression(BlurtExpression.Attraction);
		}

		/// <summary>
		/// The first stage has no immediate action and returns an already resolved promise.
		/// </summary>
		protected override IPromise WA0Immediate()
		{
			return Promise.Resolved();
		}

		/// <summary>
		/// Replays the first-stage question as a promise sequence: both flipper lights, the slime
		/// seat light after 1.5, then the rhyme or starting-sound question followed by the slime
		/// alternative. A round of neither type resolves at once.
		/// </summary>
		protected override IPromise WA0InactivitySequence()
		{
			if (PlayerDataService.IsRhymingRound)
			{
				return PromiseUtilities.Sequence(() => WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperLeft, null, 0.75f, false), () => WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperRight, null, 0.75f, false), () => WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.SlimeSeat, 1.5f, 0.75f, false), () => PlaySound(Settings.NarratorVoKeys.Doesitrhyme), () => PlaySound(Settings.NarratorVoKeys.Orshouldweslime));
			}
			if (PlayerDataService.IsAlliterationRound)
			{
				return PromiseUtilities.Sequence(() => WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperLeft, null, 0.75f, false), () => WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperRight, null, 0.75f, false), () => WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.SlimeSeat, 1.5f, 0.75f, false), () => PlaySound(Settings.NarratorVoKeys.Samestartingsound), () => PlaySound(Settings.NarratorVoKeys.Orshouldweslime));
			}
			return Promise.Resolved();
		}

		/// <summary>
		/// Prompts the drag that fits the round: to the flipper when the words match, otherwise to
		/// the slime, worded for the round type.
		/// </summary>
		protected override IPromise WA1InactivitySequence()
		{
			if (PlayerDataService.IsRhymingRound)
			{
				return PromiseUtilities.Sequence(() => PlaySound(PlayerDataService.CurrentWordMatches ? Settings.NarratorVoKeys.Dragthiswordtotheflipper : Settings.NarratorVoKeys.Dragthewordthatdoesntrhymetotheslime));
			}
			if (PlayerDataService.IsAlliterationRound)
			{
				return PromiseUtilities.Sequence(() => PlaySound(PlayerDataService.CurrentWordMatches ? Settings.NarratorVoKeys.Dragthiswordtotheflipper : Settings.NarratorVoKeys.Dragthewordthatdoesntstartwiththesamesoundtotheslimeseat));
			}
			return Promise.Resolved();
		}

		/// <summary>
		/// Same narration as WA1InactivitySequence, used for the immediate case.
		/// </summary>
		protected override IPromise WA1Immediate()
		{
			if (PlayerDataService.IsRhymingRound)
			{
				return PromiseUtilities.Sequence(() => PlaySound(PlayerDataService.CurrentWordMatches ? Settings.NarratorVoKeys.Dragthiswordtotheflipper : Settings.NarratorVoKeys.Dragthewordthatdoesntrhymetotheslime));
			}
			if (PlayerDataService.IsAlliterationRound)
			{
				return PromiseUtilities.Sequence(() => PlaySound(PlayerDataService.CurrentWordMatches ? Settings.NarratorVoKeys.Dragthiswordtotheflipper : Settings.NarratorVoKeys.Dragthewordthatdoesntstartwiththesamesoundtotheslimeseat));
			}
			return Promise.Resolved();
		}

		/// <summary>
		/// The second stage has no inactivity or immediate action in this level.
		/// </summary>
		protected override IPromise WA2InactivitySequence()
		{
			return Promise.Resolved();
		}

		protected override IPromise WA2Immediate()
		{
			return Promise.Resolved();
		}

		/// <summary>
		/// Stops any pending check-mark prompt and returns the inactivity state to WA1Idle.
		/// </summary>
		protected override void WA1Reset()
		{
			GameAudioService.Stop(Settings.NarratorVoKeys.Tapthecheckmark);
			GameInactivityService.State = InactivityState.WA1Idle;
		}

		/// <summary>
		/// Guided correction. Both branches log a feedback event named WAF_ plus the whisper
		/// narration key with the current WALevel and recite the relevant words. The target may
		/// then be dropped only on the correct place while the helping hand shows the drag. After
		/// the drop, all input is locked and the done button unlocks with the hand on it.
		/// </summary>
		protected override IEnumerator<float> WA1Sequence()
		{
			if (PlayerDataService.CurrentWordMatches)
			{
				// Example: a rhyming round uses the ending-sounds whisper key, and the event name
				// is that key with WAF_ in front.
				string soundId = (PlayerDataService.IsRhymingRound ? Settings.NarratorVoKeys.Listentotheendingsoundswhisper : Settings.NarratorVoKeys.Listentothebeginningsoundswhisper);
				FeedbackEvent feedbackEvent = new FeedbackEvent($"WAF_{soundId}", WALevel);
				LearningAnalyticsService.AddAnalyticsEvent(feedbackEvent);
				// Matching branch: the slime seat lights while the dunk blurt recites, then the
				// flippers light while the trigger blurts recite. The right flipper is included
				// only when _triggerIndex is above 3.
				WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.SlimeSeat);
				yield return WaitUntilSoundDone(soundId);
				yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtOnDunkReciteWord(wa: true));
				WorldController.PinballMachine.TurnAttractOff(PinballMachine.LightAttracts.SlimeSeat);
				WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperLeft);
				if (_triggerIndex > 3)
				{
					WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperRight);
				}
				yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnTriggerReciteWords(wa: true));
				WorldController.PinballMachine.TurnAttractOff(PinballMachine.LightAttracts.FlipperLeft);
				if (_triggerIndex > 3)
				{
					WorldController.PinballMachine.TurnAttractOff(PinballMachine.LightAttracts.FlipperRight);
				}
				if (PlayerDataService.IsRhymingRound)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyendwiththesamesounds);
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Sotheyrhymebackup);
				}
				else if (PlayerDataService.IsAlliterationRound)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theydostartwiththesamesound);
				}
				GameInactivityService.State = InactivityState.WA1Immediate;
				// The telephone-style attract goes on the left flipper when _triggerIndex is below
				// 3 and on the right otherwise, so 2 uses the left and 3 or 4 the right.
				if (_triggerIndex < 3)
				{
					WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperLeft, null, null, true, PinballMachine.LightAttractTypes.Telephone);
				}
				else
				{
					WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperRight, null, null, true, PinballMachine.LightAttractTypes.Telephone);
				}
				IBlurtController blurtToFollow = WorldController.FindCurrentRoundTargetBlurt();
				if (blurtToFollow == null)
				{
					Debug.LogError("Target Blurt for word - " + PlayerDataService.CurrentTargetWord + " - not found!!!");
				}
				// The target may go only to the next trigger, and the loop checks each frame until
				// it is there.
				BlurtDropTarget targetToDragTo = WorldController.PinballMachine.GetDropTargetByTriggerNumber(TriggerIndex);
				blurtToFollow.SetTargets(targetToDragTo);
				WorldController.HelpingHand.TweenFromTo(blurtToFollow.CenterPosition, targetToDragTo.transform.parent.position, 2f);
				blurtToFollow.SetToAcceptInput(true);
				while (blurtToFollow.CurrentTarget != targetToDragTo)
				{
					yield return 0f;
				}
				WorldController.PinballMachine.TurnAllAttractsOff();
				LockAllInput();
				GameInactivityService.State = InactivityState.None;
				WorldController.HelpingHand.Hide();
				GameAudioService.Stop(Settings.NarratorVoKeys.Dragthiswordtotheflipper);
				// The target joins the chain here. CorrectAnswerSequence adds it only when WALevel
				// is 0, so it is not added twice.
				WorldController.ChainedBlurts.Add(blurtToFollow);
				yield return GameCoroutineService.WaitForSeconds(0.5f);
				GameAudioService.Play(Settings.NarratorVoKeys.Tapthecheckmark);
				DoneButtonLocked = false;
				WorldController.PinballMachine.SetButtonEnabled(on: true);
				WorldController.HelpingHand.Show(WorldController.PinballMachine.DoneButtonLocator.position);
				GameInactivityService.State = InactivityState.TapTheCheckMark;
			}
			else
			{
				// Non-matching branch: the flippers light while the chained blurts recite, the
				// right one only when TriggerIndex is above 1. The target then plays its word, and
				// the wait is the duration PlayWord returns plus one second.
				string soundId = (PlayerDataService.IsRhymingRound ? Settings.NarratorVoKeys.Listentotheendingsoundswhisper : Settings.NarratorVoKeys.Listentothebeginningsoundswhisper);
				FeedbackEvent feedbackEvent = new FeedbackEvent($"WAF_{soundId}", WALevel);
				LearningAnalyticsService.AddAnalyticsEvent(feedbackEvent);
				WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperLeft);
				if (TriggerIndex > 1)
				{
					WorldController.PinballMachine.TurnAttractOn(PinballMachine.LightAttracts.FlipperRight);
				}
				yield return WaitUntilSoundDone(soundId);
				yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.ChainedBlurtsReciteWords(wa: true));
				IBlurtController blurtToFollow = WorldController.FindCurrentRoundTargetBlurt();
				if (blurtToFollow == null)
				{
					Debug.LogError("Target Blurt for word - " + PlayerDataService.CurrentTargetWord + " - not found!!!");
				}
				yield return GameCoroutineService.WaitForSeconds(blurtToFollow.PlayWord(wa: true));
				yield return GameCoroutineService.WaitForSeconds(1f);
				WorldController.PinballMachine.TurnAttractOff(PinballMachine.LightAttracts.FlipperLeft);
				WorldController.PinballMachine.TurnAttractOff(PinballMachine.LightAttracts.FlipperRight);
				// The narrator names the target by formatting Wordformat with its SoundId, then
				// says that its sound differs.
				yield return WaitUntilSoundDone(string.Format(Settings.NarratorVoKeys.Wordformat, blurtToFollow.SoundId));
				if (PlayerDataService.IsRhymingRound)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Endswithdifferentsounds);
				}
				else if (PlayerDataService.IsAlliterationRound)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Startswithadifferentsound);
				}
				// The chained blurts slide left and the target slides right by BlurtSeparateAmount
				// over 0.25, opening a gap, and the target looks at the first chained blurt. After
				// the drop the chained blurts slide back right by the same amount.
				foreach (IBlurtController chainedBlurt in WorldController.ChainedBlurts)
				{
					chainedBlurt.SetTrigger(BlurtAnimationNames.WATrigger);
					chainedBlurt.Transform.DOMove(chainedBlurt.Transform.position + Vector3.left * BlurtSeparateAmount, 0.25f);
				}
				blurtToFollow.SetTrigger(BlurtAnimationNames.WATrigger);
				blurtToFollow.Transform.DOMove(blurtToFollow.Transform.position + Vector3.right * BlurtSeparateAmount, 0.25f);
				blurtToFollow.LookAt(WorldController.ChainedBlurts[0].Transform);
				GameAudioService.Play(Settings.SfxKeys.Blurtchorusemotegasp);
				if (PlayerDataService.IsRhymingRound)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Soitdoesntrhyme);
				}
				else
				{
					yield return GameCoroutineService.WaitForSeconds(1.5f);
				}
				blurtToFollow.ResetFace();
				GameInactivityService.State = InactivityState.WA1Immediate;
				// Only the dunk target is allowed. The slime seat light follows after 1.75 while
				// the hand shows the drag.
				BlurtDropTarget dunkTarget = WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.Dunk);
				GameCoroutineService.Run(DelayedFlipperAttract(PinballMachine.LightAttracts.SlimeSeat, 1.75f), "ST_DelayedFlipperAttract");
				blurtToFollow.SetTargets(dunkTarget);
				WorldController.HelpingHand.TweenFromTo(blurtToFollow.CenterPosition, dunkTarget.transform.parent.position, 2f);
				blurtToFollow.SetToAcceptInput(true);
				while (blurtToFollow.CurrentTarget != dunkTarget)
				{
					yield return 0f;
				}
				foreach (IBlurtController chainedBlurt2 in WorldController.ChainedBlurts)
				{
					chainedBlurt2.Transform.DOMove(chainedBlurt2.Transform.position + Vector3.right * BlurtSeparateAmount, 0.25f);
				}
				WorldController.PinballMachine.TurnAllAttractsOff();
				GameInactivityService.State = InactivityState.None;
				LockAllInput();
				WorldController.HelpingHand.Hide();
				GameAudioService.Stop(Settings.NarratorVoKeys.Dragthewordthatdoesntrhymetotheslime);
				GameAudioService.Stop(Settings.NarratorVoKeys.Dragthewordthatdoesntstartwiththesamesoundtotheslimeseat);
				yield return GameCoroutineService.WaitForSeconds(1f);
				GameAudioService.Play(Settings.NarratorVoKeys.Tapthecheckmark);
				DoneButtonLocked = false;
				WorldController.PinballMachine.SetButtonEnabled(on: true);
				WorldController.HelpingHand.Show(WorldController.PinballMachine.DoneButtonLocator.position);
				GameInactivityService.State = InactivityState.TapTheCheckMark;
			}
			yield return 0f;
		}

		protected override IEnumerator<float> WA2Sequence()
		{
			yield return 0f;
		}

		/// <summary>
		/// Ends a round that reached the right answer, either directly or after guidance. It
		/// records the attempt, sets the chain's animator counts and positions, plays the ending
		/// for the case and logs RoundEndEvent. It then either starts the outro when the sunrays
		/// are full or advances the indexes and starts the next round.
		/// </summary>
		protected override IEnumerator<float> CorrectAnswerSequence()
		{
			// A slime round is one where the target word does not match the anchor.
			bool isSlimeRound = !PlayerDataService.CurrentWordMatches;
			ScoreService.AddAnswered(new SlimeTimeAttemptDataPayload
			{
				AttemptedSet = GetCorrectAnswerConfigurationNonBoss()
			});
			// A matching target answered without guidance joins the chain here. After guidance,
			// WA1Sequence has already added it.
			if (!isSlimeRound && WALevel == 0)
			{
				WorldController.ChainedBlurts.Add(WorldController.GamePlayBlurts[BlurtGroupIndex * 5 + _targetBlurtIndex]);
			}
			// Every chained blurt gets the same count so their animations agree. For example, an
			// anchor plus two matches gives 3.
			int blurtsCount = WorldController.ChainedBlurts.Count;
			foreach (IBlurtController chainedBlurt in WorldController.ChainedBlurts)
			{
				chainedBlurt.SetInt(BlurtAnimationNames.BlurtCountInt, blurtsCount);
			}
			// Whatever sits on triggers 1 to 4 gets a position one less than its trigger number,
			// so the blurt on trigger 3 gets position 2.
			for (int outer = 1; outer <= 4; outer++)
			{
				IBlurtController residualBlurt = WorldController.PinballMachine.GetDropTargetByTriggerNumber(outer).GetBlurtInUse();
				if (residualBlurt != null)
				{
					residualBlurt.SetInt(BlurtAnimationNames.BlurtPositionInt, outer - 1);
				}
			}
			// Bonus rounds use their own ending. Otherwise an unguided answer gets the chime or
			// slime ending, and a guided one gets RoundEndNoPoints.
			if (!PlayerDataService.IsBonusRound)
			{
				if (WALevel == 0)
				{
					yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(isSlimeRound ? RoundEndSlimeSequence() : RoundEndChimeSequence(), Settings.CoreGameCoroutineTag));
					// When the total sunrays equal 1 after this ending, the first-sunbeam
					// explanation plays, using sun wording for rhyming rounds and moon wording
					// otherwise.
					if (WorldController.PinballMachine.GetTotalSunrays == 1)
					{
						MakeAllBlurtsLookAt(WorldController.PinballMachine.GetSunLocator());
						WorldController.PinballMachine.LightExtraBright(0, isOn: true);
						GameAudioService.Play(string.Format(Settings.SfxKeys.Sunbeamformat, 1));
						yield return WaitUntilSoundDone(PlayerDataService.IsRhymingRound ? Settings.NarratorVoKeys.Youearnedyourfirstsunbeam : Settings.NarratorVoKeys.Youearnedyourfirstmoonbeam);
						WorldController.PinballMachine.LightExtraBright(0, isOn: false);
						WorldController.PinballMachine.RunTutorialLightShow();
						yield return WaitUntilSoundDone(PlayerDataService.IsRhymingRound ? Settings.NarratorVoKeys.Everytimeyougetachimeyouearnasunbeam : Settings.NarratorVoKeys.Everytimeyougetachimeyouearnamoonbeam);
						yield return WaitUntilSoundDone(Settings.SfxKeys.Allsunbeamsflash);
						yield return WaitUntilSoundDone(PlayerDataService.IsRhymingRound ? Settings.NarratorVoKeys.Lightupallthesunbeamstowinthegame : Settings.NarratorVoKeys.Lightupallthemoonbeamstowinthegame);
						ResetBlurtsLookAt();
					}
				}
				else
				{
					yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(RoundEndNoPoints(), Settings.CoreGameCoroutineTag));
				}
			}
			else
			{
				yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(CorrectAnswerBonusSequence(), Settings.CoreGameCoroutineTag));
			}
			// Duration in milliseconds since _roundStartTime, so a start at 12.0 and a current
			// time of 20.5 give 8500. Success is 1 only when WALevel is 0, attempts are WALevel
			// plus one, and scaffolding is flagged from WALevel 1.
			long time = (long)((Time.time - _roundStartTime) * 1000f);
			RoundEndEvent roundEndEvent = new RoundEndEvent(time, (WALevel == 0) ? 1 : 0, PlayerDataService.IsTutorialRound ? "tutorial_round" : "gameplay_round", Guid.NewGuid().ToString(), PlayerDataService.CurrentRoundIndex);
			roundEndEvent.SetUsedScaffolding(WALevel >= 1);
			roundEndEvent.SetAttempts(WALevel + 1);
			LearningAnalyticsService.AddAnalyticsEvent(roundEndEvent);
			ScoreService.PopulateEndActivityRoundData();
			// The target that just finished can now only be tapped.
			WorldController.GamePlayBlurts[BlurtGroupIndex * 5 + _targetBlurtIndex].OnlyAllowTapping = true;
			// At maximum sunrays the outro runs under its own tag and no next round starts.
			if (WorldController.PinballMachine.SunRaysAtMax())
			{
				GameCoroutineService.Run(LevelOutroSequence(true), "ST_Outro");
				yield break;
			}
			// The next target takes the next slot in the group. The trigger index advances only
			// after a match, because only then does a blurt take the next trigger.
			_targetBlurtIndex++;
			if (!isSlimeRound)
			{
				_triggerIndex++;
			}
			TryStartNextRound();
			yield return 0f;
		}

		/// <summary>
		/// Ending for an answer reached with guidance, with no chime or sunray. A slime round
		/// recites the trigger blurts and the dunked word, explains the difference, then flips the
		/// dunk blurt off the machine and hides it. A matching round recites the trigger blurts and
		/// urges a first-time answer next time.
		/// </summary>
		protected override IEnumerator<float> RoundEndNoPoints()
		{
			bool isSlimeRound = !PlayerDataService.CurrentWordMatches;
			yield return GameCoroutineService.WaitForSeconds(0.5f);
			if (isSlimeRound)
			{
				yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnTriggerReciteWords());
				if (PlayerDataService.IsRhymingRound)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyendwiththesamesoundssotheyrhyme);
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.But);
				}
				else if (PlayerDataService.IsAlliterationRound)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwiththesamesoundcomparisons);
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.But);
				}
				yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtOnDunkReciteWord(wa: false));
				if (PlayerDataService.IsRhymingRound)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Doesntrhyme);
				}
				else if (PlayerDataService.IsAlliterationRound)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Doesntstartwiththesamesound);
				}
				IBlurtController blurtOnSlime = WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.Dunk).GetBlurtInUse();
				MakeAllBlurtsLookAt(blurtOnSlime.FaceTransform, null, null, blurtOnSlime);
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Letsslimethiswordanothertime);
				GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
				WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Dunk_Flip_Up);
				if (blurtOnSlime != null)
				{
					blurtOnSlime.CurrentTarget.RemoveBlurt();
					blurtOnSlime.SetTrigger(BlurtAnimationNames.WA_Exit_Trigger);
					GameAudioService.Play(Settings.SfxKeys.Slimeblurtflyoffwa);
					yield return GameCoroutineService.WaitForSeconds(0.45f);
					ResetBlurtsLookAt();
					blurtOnSlime.SetBlurtHidden(true);
					WorldController.SetMainCameraZoomedIn(false);
				}
			}
			else
			{
				yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnTriggerReciteWords());
				UpdateBlurtAnimatorLinkPositions();
				if (PlayerDataService.IsRhymingRound)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theydorhyme);
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Findthewordsthatrhymetheveryfirsttime);
				}
				else if (PlayerDataService.IsAlliterationRound)
				{
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theydostartwiththesamesound);
					yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Findthewordsthatstartwiththesamesoundtheveryfirsttime);
				}
			}
			yield return 0f;
		}

		/// <summary>
		/// Slime ending for an unguided answer. The dunk is driven by animator tags: after
		/// DunkTrigger, each step waits frame by frame for the blurt's next tag before moving the
		/// shelf, door or puddle. This keeps the machine in step with the blurt. The tutorial
		/// version skips the recital, and both versions then close the door and play an extra
		/// chime.
		/// </summary>
		private IEnumerator<float> RoundEndSlimeSequence()
		{
			yield return GameCoroutineService.WaitForSeconds(0.5f);
			if (PlayerDataService.IsTutorialRound)
			{
				WorldController.CameraSetSlimePan(start: true);
				if (PlayerDataService.IsRhymingRound)
				{
					GameAudioService.Play(Settings.NarratorVoKeys.Timeforslime);
				}
				else if (PlayerDataService.IsAlliterationRound)
				{
					GameAudioService.Play(Settings.NarratorVoKeys.Slipperslimetimealt2);
				}
				IBlurtController blurtOnSlime = WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.Dunk).GetBlurtInUse();
				if (blurtOnSlime != null)
				{
					MakeAllBlurtsLookAt(blurtOnSlime.FaceTransform, null, null, blurtOnSlime);
					blurtOnSlime.CurrentTarget.RemoveBlurt();
					blurtOnSlime.SetTrigger(BlurtAnimationNames.DunkTrigger);
					while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.StartFallingTag))
					{
						yield return 0f;
					}
					GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
					WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.DunkShelf_Down);
					while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.HitPoolTag))
					{
						yield return 0f;
					}
					blurtOnSlime.EnableSlimeBits(true);
					PlaySound(Settings.SfxKeys.Slimedrop);
					WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.DunkShelf_Up);
					WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Pool_Shake);
					WorldController.PinballMachine.PlayDunkSplashFX();
					PlayDelayedSound(Settings.SfxKeys.Blurtreaction, 1f);
					PlayDelayedSound(Settings.SfxKeys.Blurtmovement, 2.35f);
					PlayDelayedSound(Settings.SfxKeys.Blurtmovement, 2.75f);
					PlayDelayedSound(Settings.SfxKeys.Blurtshake, 3.15f);
					GameCoroutineService.Run(BlurtMovementSFX(4f, 5, 1), "ST_BlurtMovementSFX");
					while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.SlimeExitingTag))
					{
						yield return 0f;
					}
					WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_HalfOpen);
					GameAudioService.Play(Settings.SfxKeys.Swiveldoor);
					while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.SlimePuddle1Tag))
					{
						yield return 0f;
					}
					WorldController.PinballMachine.SetPuddleTrigger(PuddleAnimationNames.OnTrigger);
					while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.SlimeParticlesTag))
					{
						yield return 0f;
					}
					blurtOnSlime.EnableShakeParticles(true);
					blurtOnSlime.EnableSlimeBits(false);
					while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.PuddlePlayTag))
					{
						yield return 0f;
					}
					WorldController.PinballMachine.SetPuddleTrigger(PuddleAnimationNames.PlayTrigger);
					while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.SlimeFinishedTag))
					{
						yield return 0f;
					}
					blurtOnSlime.SetBlurtHidden(true);
				}
				WorldController.CameraSetSlimePan(start: false);
				ResetBlurtsLookAt();
				WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_Close);
				GameAudioService.Play(Settings.SfxKeys.Swiveldoor);
				yield return GameCoroutineService.WaitUntilDone(TutorialSubsequentChimeSequence());
				yield break;
			}
			yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnTriggerReciteWords());
			if (PlayerDataService.IsRhymingRound)
			{
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyrhyme);
			}
			else if (PlayerDataService.IsAlliterationRound)
			{
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwiththesamesoundfast);
			}
			// Outside the tutorial, the chained blurts cheer before the narrator names the dunked
			// word and says that it differs.
			foreach (IBlurtController chainedBlurt in WorldController.ChainedBlurts)
			{
				chainedBlurt.SetTrigger(BlurtAnimationNames.CATrigger);
			}
			yield return WaitUntilSoundDone(Settings.SfxKeys.Blurtscheerinair);
			yield return WaitUntilSoundDone(Settings.NarratorVoKeys.And);
			IBlurtController blurtOnSlime2 = WorldController.PinballMachine.GetDropTargetByName(PinballMachine.DropTargetNames.Dunk).GetBlurtInUse();
			yield return WaitUntilSoundDone(string.Format(Settings.NarratorVoKeys.Wordformat, blurtOnSlime2.SoundId));
			if (PlayerDataService.IsRhymingRound)
			{
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Doesntrhyme);
			}
			else if (PlayerDataService.IsAlliterationRound)
			{
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Startswithadifferentsound);
			}
			WorldController.CameraSetSlimePan(start: true);
			if (PlayerDataService.IsRhymingRound)
			{
				GameAudioService.Play(Settings.NarratorVoKeys.Timeforslime);
			}
			else if (PlayerDataService.IsAlliterationRound)
			{
				GameAudioService.Play(Settings.NarratorVoKeys.Slipperslimetimealt2);
			}
			if (blurtOnSlime2 != null)
			{
				MakeAllBlurtsLookAt(blurtOnSlime2.FaceTransform, null, null, blurtOnSlime2);
				blurtOnSlime2.CurrentTarget.RemoveBlurt();
				blurtOnSlime2.SetTrigger(BlurtAnimationNames.DunkTrigger);
				while (!blurtOnSlime2.IsCurrentTag(BlurtAnimationNames.StartFallingTag))
				{
					yield return 0f;
				}
				GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
				GameAudioService.Play(Settings.SfxKeys.Blurtgasp);
				WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.DunkShelf_Down);
				while (!blurtOnSlime2.IsCurrentTag(BlurtAnimationNames.HitPoolTag))
				{
					yield return 0f;
				}
				WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Pool_Shake);
				WorldController.PinballMachine.PlayDunkSplashFX();
				PlaySound(Settings.SfxKeys.Slimedrop);
				PlayDelayedSound(Settings.SfxKeys.Blurtreaction, 1f);
				PlayDelayedSound(Settings.SfxKeys.Blurtmovement, 2.35f);
				PlayDelayedSound(Settings.SfxKeys.Blurtmovement, 2.75f);
				PlayDelayedSound(Settings.SfxKeys.Blurtshake, 3.15f);
				blurtOnSlime2.EnableSlimeBits(true);
				GameCoroutineService.Run(BlurtMovementSFX(4f, 5, 1), "ST_BlurtMovementSFX");
				while (!blurtOnSlime2.IsCurrentTag(BlurtAnimationNames.SlimeExitingTag))
				{
					yield return 0f;
				}
				WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_HalfOpen);
				GameAudioService.Play(Settings.SfxKeys.Swiveldoor);
				while (!blurtOnSlime2.IsCurrentTag(BlurtAnimationNames.SlimePuddle1Tag))
				{
					yield return 0f;
				}
				WorldController.PinballMachine.SetPuddleTrigger(PuddleAnimationNames.OnTrigger);
				while (!blurtOnSlime2.IsCurrentTag(BlurtAnimationNames.SlimeParticlesTag))
				{
					yield return 0f;
				}
				blurtOnSlime2.EnableShakeParticles(true);
				blurtOnSlime2.EnableSlimeBits(false);
				while (!blurtOnSlime2.IsCurrentTag(BlurtAnimationNames.PuddlePlayTag))
				{
					yield return 0f;
				}
				WorldController.PinballMachine.SetPuddleTrigger(PuddleAnimationNames.PlayTrigger);
				while (!blurtOnSlime2.IsCurrentTag(BlurtAnimationNames.SlimeFinishedTag))
				{
					yield return 0f;
				}
				blurtOnSlime2.SetBlurtHidden(true);
			}
			WorldController.CameraSetSlimePan(start: false);
			WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_Close);
			GameAudioService.Play(Settings.SfxKeys.Swiveldoor);
			WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.DunkShelf_Up);
			ResetBlurtsLookAt();
			// After the dunk, congratulations play and then the bonus chime.
			yield return WaitUntilSoundDone(GetNarratorCongratsAudio());
			yield return GameCoroutineService.WaitUntilDone(RoundEndSubsequentChimeSequence());
		}

		/// <summary>
		/// Ending for an unguided matching answer: recital, confirmation, chime launch, then
		/// congratulations.
		/// </summary>
		private IEnumerator<float> RoundEndChimeSequence()
		{
			yield return GameCoroutineService.WaitForSeconds(0.5f);
			yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnTriggerReciteWords());
			UpdateBlurtAnimatorLinkPositions();
			if (PlayerDataService.IsRhymingRound)
			{
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyrhyme);
			}
			else if (PlayerDataService.IsAlliterationRound)
			{
				yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwiththesamesoundfast);
			}
			yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Timeforachime);
			yield return GameCoroutineService.WaitUntilDone(LaunchBlurtsToChime());
			yield return WaitUntilSoundDone(GetNarratorCongratsAudio());
		}

		/// <summary>
		/// Bonus chime after a slime ending: announcement, chime launch, then congratulations.
		/// </summary>
		private IEnumerator<float> RoundEndSubsequentChimeSequence()
		{
			yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Andabonuschime);
			yield return GameCoroutineService.WaitUntilDone(LaunchBlurtsToChime());
			yield return WaitUntilSoundDone(GetNarratorCongratsAudio());
		}

		/// <summary>
		/// Same steps as RoundEndSubsequentChimeSequence, reached from the tutorial slime ending.
		/// </summary>
		private IEnumerator<float> TutorialSubsequentChimeSequence()
		{
			yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Andabonuschime);
			yield return GameCoroutineService.WaitUntilDone(LaunchBlurtsToChime());
			yield return WaitUntilSoundDone(GetNarratorCongratsAudio());
		}

		/// <summary>
		/// Flips the chained blurts up to the chime. The levers flip by chain size, with the right
		/// lever used above two. Positions are set for one- or two-blurt chains, and every chained
		/// blurt gets the same random launch type and runs WaitForBlurtToFinishChiming. The ding,
		/// the sun hit and the new sunray are timed from the last chained blurt's animator.
		/// </summary>
		private IEnumerator<float> LaunchBlurtsToChime()
		{
			WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Shelf_In);
			WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.ShadowInTrigger);
			WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.LeftLever_Flip);
			if (WorldController.ChainedBlurts.Count > 2)
			{
				WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.RightLeverFlipTrigger);
				GameAudioService.Play(Settings.SfxKeys.Blurtsholdhands3);
			}
			else
			{
				GameAudioService.Play(Settings.SfxKeys.Blurtsholdhands2);
			}
			WorldController.SetCameraChimePan(start: true);
			GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
			if (WorldController.ChainedBlurts.Count == 2)
			{
				// With two chained blurts, positions are swapped for the launch: trigger 1 gets 1
				// and trigger 2 gets 0. WaitForBlurtToFinishChiming sets them back as each blurt
				// finishes.
				IBlurtController trigger0Occupier = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
				IBlurtController trigger1Occupier = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).GetBlurtInUse();
				trigger0Occupier.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);
				trigger1Occupier.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
			}
			else if (WorldController.ChainedBlurts.Count == 1)
			{
				IBlurtController blurtOnTrigger = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
				blurtOnTrigger.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
				blurtOnTrigger.SetInt(BlurtAnimationNames.BlurtCountInt, 1);
			}
			// Random.Range with int bounds excludes the maximum, so launchType is 0 or 1, and the
			// whole chain shares it.
			int launchType = UnityEngine.Random.Range(0, 2);
			foreach (IBlurtController chainedBlurt in WorldController.ChainedBlurts)
			{
				chainedBlurt.SetInt(BlurtAnimationNames.ChimeLaunchInt, launchType);
				GameCoroutineService.Run(WaitForBlurtToFinishChiming(chainedBlurt), Settings.CoreGameCoroutineTag);
			}
			// The last chained blurt is the one followed for timing.
			IBlurtController blurtToWaitFor = WorldController.ChainedBlurts[WorldController.ChainedBlurts.Count - 1];
			while (!blurtToWaitFor.IsCurrentTag(BlurtAnimationNames.ChimeTag))
			{
				yield return 0f;
			}
			GameAudioService.Play(Settings.SfxKeys.Slimetimechimehitding);
			// The sunbeam sound number is computed before AddSunRay. For example, 3 sunrays give
			// (int)(1.5 + 1) = 2, and 4 give 3.
			GameAudioService.Play(string.Format(Settings.SfxKeys.Sunbeamformat, (int)(WorldController.PinballMachine.GetTotalSunrays / 2f + 1f)));
			// Chains of more than three blurts use the four-blurt sun hit.
			if (WorldController.ChainedBlurts.Count > 3)
			{
				WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.SunHit4blurtsTrigger);
			}
			else
			{
				WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Sun_Hit);
			}
			yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.AddSunRay());
			while (!blurtToWaitFor.IsCurrentTag(BlurtAnimationNames.IdleTag))
			{
				yield return 0f;
			}
			WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Shelf_Out);
			WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.ShadowOutTrigger);
		}

		/// <summary>
		/// Starts one blurt's chime launch. Once its animator reaches the end-chime tag, it
		/// restores the two-blurt positions (the trigger 1 blurt back to 0, the other to 1) and
		/// resets the blurt to idle.
		/// </summary>
		private IEnumerator<float> WaitForBlurtToFinishChiming(IBlurtController blurt)
		{
			blurt.SetTrigger(BlurtAnimationNames.ChimeLaunchTrigger);
			while (!blurt.IsCurrentTag(BlurtAnimationNames.EndChimeTag))
			{
				yield return 0f;
			}
			if (WorldController.ChainedBlurts.Count == 2)
			{
				if (blurt == WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse())
				{
					blurt.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
				}
				else
				{
					blurt.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);
				}
			}
			blurt.SetTrigger(BlurtAnimationNames.ResetToIdleTrigger);
		}

		/// <summary>
		/// Plays a word at once, animates the speaker and returns the clip length in seconds. Any
		/// pending look-at reset is killed first so that an older timer cannot clear faces during
		/// this word. Other idle round blurts look at the speaker, and their faces reset after the
		/// word length for onsets or after 1.25 seconds otherwise.
		/// </summary>
		public override float PlayBlurtWord(IBlurtController blurt, string word, bool onset)
		{
			GameCoroutineService.KillAll("ST_LookAtKill");
			float wordLength = GameAudioService.PlayImmediately(word).AudioSource.clip.length;
			MakeOtherBlurtsStopSpeaking(blurt);
			if (!onset)
			{
				blurt.PlayExpression(BlurtExpression.PhonemeJump);
			}
			else
			{
				blurt.PlayOnset();
			}
			blurt.ResetFace();
			foreach (IBlurtController roundBlurt in roundBlurts)
			{
				if (roundBlurt != blurt && roundBlurt.IsCurrentTag(BlurtAnimationNames.IdleTag))
				{
					roundBlurt.KillOnset();
					roundBlurt.LookAt(blurt.Transform);
				}
			}
			GameCoroutineService.Run(KillLookAtAfterDelay(onset ? wordLength : 1.25f), "ST_LookAtKill");
			return wordLength;
		}

		private IEnumerator<float> KillLookAtAfterDelay(float delay)
		{
			yield return GameCoroutineService.WaitForSeconds(delay);
			foreach (IBlurtController roundBlurt in roundBlurts)
			{
				roundBlurt.ResetFace();
			}
		}

		/// <summary>
		/// Both look helpers run under the shared ST_BlurtGroupLookAt tag and return at once.
		/// </summary>
		private void MakeAllBlurtsLookAt(Transform toLookAt, float? waitDelay = null, float? killLookAfterSeconds = null, IBlurtController notThisblurt = null)
		{
			GameCoroutineService.Run(MakeAllBlurtsLookAtCoroutine(toLookAt, waitDelay, killLookAfterSeconds, notThisblurt), "ST_BlurtGroupLookAt");
		}

		private void ResetBlurtsLookAt(float? waitDelay = null)
		{
			GameCoroutineService.Run(ResetBlurtsLookAtCoroutine(waitDelay), "ST_BlurtGroupLookAt");
		}

		/// <summary>
		/// Turns every round blurt except notThisblurt toward toLookAt, after the optional delay.
		/// When killLookAfterSeconds is given, their faces reset after that long; otherwise the
		/// look stays.
		/// </summary>
		protected override IEnumerator<float> MakeAllBlurtsLookAtCoroutine(Transform toLookAt, float? waitDelay = null, float? killLookAfterSeconds = null, IBlurtController notThisblurt = null)
		{
			if (waitDelay.HasValue)
			{
				yield return GameCoroutineService.WaitForSeconds(waitDelay.Value);
			}
			foreach (IBlurtController roundBlurt in roundBlurts)
			{
				if (roundBlurt != notThisblurt)
				{
					roundBlurt.LookAt(toLookAt);
				}
			}
			if (!killLookAfterSeconds.HasValue)
			{
				yield break;
			}
			yield return GameCoroutineService.WaitForSeconds(killLookAfterSeconds.Value);
			foreach (IBlurtController roundBlurt2 in roundBlurts)
			{
				if (roundBlurt2 != notThisblurt)
				{
					roundBlurt2.ResetFace();
				}
			}
		}

		/// <summary>
		/// Resets every round blurt's face, after the optional delay.
		/// </summary>
		protected override IEnumerator<float> ResetBlurtsLookAtCoroutine(float? waitDelay = null)
		{
			if (waitDelay.HasValue)
			{
				yield return GameCoroutineService.WaitForSeconds(waitDelay.Value);
			}
			foreach (IBlurtController roundBlurt in roundBlurts)
			{
				roundBlurt.ResetFace();
			}
		}

		/// <summary>
		/// Stops every round blurt other than the given one from speaking.
		/// </summary>
		protected override void MakeOtherBlurtsStopSpeaking(IBlurtController exceptThisBlurt)
		{
			foreach (IBlurtController roundBlurt in roundBlurts)
			{
				if (roundBlurt != exceptThisBlurt)
				{
					roundBlurt.StopSpeaking();
				}
			}
		}
	}
}
