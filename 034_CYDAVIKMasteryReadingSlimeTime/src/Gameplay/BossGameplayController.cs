/*
 * Runs the boss form of a Slime Time round, in which five blurts are in play at once: two fixed
 * words sit on triggers 1 and 4, the player drags each one's partner onto flipper triggers 2 and
 * 3, and the leftover distractor goes to the slime seat. RoundIntroSequence takes the next group
 * of five blurts and brings them through the door to the launch tube. StartRoundIntro then gives
 * out the words and drop targets and opens input. A wrong submission goes through
 * CommonWASequence, which climbs with WALevel into MidRoundChime, WA1Sequence or WA2Sequence.
 * CorrectAnswerSequence ends the round with a full chime and slime dunk or a no-points replay,
 * logs analytics and starts the next round; roundBlurts, the three pair flags and each blurt's
 * BlurtHasExited are the state these sequences share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using CYDAVIK.Mastery.Reading.SlimeTime.GameData;
using CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine;
using CYDAVIK.Mastery.Reading.SlimeTime.Inactivity;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Gameplay
{
	/// <summary>
	/// Round state such as WALevel, BlurtGroupIndex, _blurtsInTube and the services comes from the
	/// base class. The only fields declared here are the round-blurt array and three per-round
	/// flags.
	/// </summary>
	internal class BossGameplayController : SlimeTimeGameplayControllerBase
	{
        /// <summary>
        /// The five blurts of the current round, indexed by intro slot: slots 1 and 3 hold the
        /// fixed words on triggers 1 and 4, and slots 0, 2 and 4 sit on shelves 3, 1 and 2. It is
        /// null until the first RoundIntroSequence. Every other method iterates it without a null
        /// check, so they rely on that intro having run first.
        /// </summary>
        private IBlurtController[] roundBlurts;

		/// <summary>
		/// Set by MidRoundChime when a single pair is chimed after a wrong answer. When WALevel is
		/// not 0, CorrectAnswerSequence turns it into 1 point; it is cleared at each round intro.
		/// </summary>
		private bool _gotPartialCredit = false;

        /// <summary>
        /// True once CommonWASequence has found trigger 2 holding the right partner. It stops
        /// CorrectAnswerSequence from recording the left pair a second time and lets WA2Sequence
        /// skip the guided drag for that side.
        /// </summary>
        private bool _leftPairCorrect = false;
        /// <summary>
        /// Right-side counterpart of _leftPairCorrect, set when trigger 3 holds pair 1's first
        /// word.
        /// </summary>
        private bool _rightPairCorrect = false;

        /// <summary>
        /// Clears the per-round flags, swaps in the next group of five blurts, moves them through
        /// the door into the launch tube and then hands control to the player at the lever. It must
        /// finish before StartRoundIntro, which reads roundBlurts and the home targets set here.
        /// </summary>
        protected override IEnumerator<float> RoundIntroSequence()
        {
            // Clearing the pair flags keeps scoring and WA2 guidance from the previous round out
            // of this one.
            _gotPartialCredit = false;
            _leftPairCorrect = false;
            _rightPairCorrect = false;

            WorldController.PinballMachine.SetBool(PinballMachineAnimationNames.Sun_Out_Flag, false);

            if (PlayerDataService.IsBonusRound)
            {
                // Started as its own coroutine and not awaited, so the bonus sequence runs
                // alongside the rest of this intro.
                GameCoroutineService.Run(this.StartBonusSequence(), Settings.CoreGameCoroutineTag);
            }

            // The index is raised before use, so group N takes GamePlayBlurts[5N] through [5N+4];
            // for example, BlurtGroupIndex 2 selects entries 10 to 14. GamePlayBlurts must hold at
            // least 5 × (index + 1) entries.
            BlurtGroupIndex++;
            WorldController.ChainedBlurts.Clear();
            _blurtsInTube.Clear();

            // The encouragement line is skipped on the first round, whose index is 0.
            if (PlayerDataService.CurrentRoundIndex != 0)
            {
                GameAudioService.Play(Settings.NarratorVoKeys.Keepgoing);
            }

            WorldController.SetMainCameraZoomedIn(false);
            yield return GameCoroutineService.WaitForSeconds(0.5f);

            int i;

            // Each blurt from the previous round is detached from its drop target with a RoundOver
            // event before being destroyed, so no target keeps pointing at a destroyed blurt.
            if(roundBlurts != null)
            {
                foreach (IBlurtController blurt in roundBlurts)
                {
                    if (blurt.CurrentTarget != null)
                    {
                        blurt.CurrentTarget.RemoveBlurt(AnswerChangeEvent.EventType.RoundOver, false, false);
                    }

                    blurt.Destroy();
                }
            }

            // The slot order here must match the home assignments below and the word and target
            // wiring in StartRoundIntro.
            roundBlurts = new IBlurtController[] { WorldController.GamePlayBlurts[BlurtGroupIndex * 5],
                        WorldController.GamePlayBlurts[BlurtGroupIndex * 5 + 1],
                        WorldController.GamePlayBlurts[BlurtGroupIndex * 5 + 2],
                        WorldController.GamePlayBlurts[BlurtGroupIndex * 5 + 3],
                        WorldController.GamePlayBlurts[BlurtGroupIndex * 5 + 4] };

            // Each blurt starts on its door locator (slot i goes to locator i + 1) with a zeroed
            // local transform. It also receives its slot number and a group size of 5 for its
            // animator.
            i = 0;
            foreach (IBlurtController blurt in roundBlurts)
            {
                blurt.SetBlurtHidden(false);
                blurt.SetParent(WorldController.PinballMachine.GetBlurtDoorLocator(i + 1));
                blurt.Transform.localPosition = Vector3.zero;
                blurt.Transform.localRotation = Quaternion.identity;
                blurt.SetInt(BlurtAnimationNames.BlurtPositionInt, i);
                blurt.SetInt(BlurtAnimationNames.BlurtCountInt, 5);

                // HomeLocator and HomeDropZone per slot: 0 is shelf 3, 1 is trigger 1, 2 is shelf
                // 1, 3 is trigger 4 and 4 is shelf 2. The two trigger slots carry the fixed words
                // and the three shelf slots carry the draggable choices.
                if (i == 0)
                {
                    blurt.HomeLocator = WorldController.PinballMachine.GetBlurtShelfLocator(3);
                    blurt.HomeDropZone = WorldController.PinballMachine.GetDropTargetByShelfNumber(3);
                }
                else if (i == 1)
                {
                    blurt.HomeLocator = WorldController.PinballMachine.GetBlurtTriggerLocator(1);
                    blurt.HomeDropZone = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1);
                }
                else if (i == 2)
                {
                    blurt.HomeLocator = WorldController.PinballMachine.GetBlurtShelfLocator(1);
                    blurt.HomeDropZone = WorldController.PinballMachine.GetDropTargetByShelfNumber(1);
                }
                else if (i == 3)
                {
                    blurt.HomeLocator = WorldController.PinballMachine.GetBlurtTriggerLocator(4);
                    blurt.HomeDropZone = WorldController.PinballMachine.GetDropTargetByTriggerNumber(4);
                }
                else if (i == 4)
                {
                    blurt.HomeLocator = WorldController.PinballMachine.GetBlurtShelfLocator(2);
                    blurt.HomeDropZone = WorldController.PinballMachine.GetDropTargetByShelfNumber(2);
                }

                i++;
            }

            // The blurts stay parented to the door until the door layer reaches its full-open tag.
            // The loop polls once per frame with no timeout, so the animator must reach that tag
            // or the intro waits here.
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_FullOpen);

            GameAudioService.Play(Settings.SfxKeys.Swiveldoor);

            string doorLayerName = WorldController.PinballMachine.GetPinballMachineAnimString(PinballMachineAnimationNames.DoorLayerName);
            while (!WorldController.PinballMachine.IsCurrentTag(PinballMachineAnimationNames.DoorFullOpenTag, doorLayerName))
            {
                yield return 0f;
            }

            // Reparenting to the world transform lets the blurts leave the door while it moves.
            // Each one is recorded in _blurtsInTube, which was cleared above.
            foreach (IBlurtController blurt in roundBlurts)
            {
                blurt.SetParent(WorldController.WorldControllerTransform);
                blurt.SetTrigger(BlurtAnimationNames.ToLaunchTubeTrigger);
                _blurtsInTube.Add(blurt);
            }

            WorldController.CameraToLaunch();

            // Three BlurtMovementSFX runs with different arguments start without being awaited;
            // the intro never waits on them.
            GameCoroutineService.Run(BlurtMovementSFX(0.25f, 5, 3, 0.25f), Settings.CoreGameCoroutineTag);
            GameCoroutineService.Run(BlurtMovementSFX(0.75f, 23, 4, 0.25f), Settings.CoreGameCoroutineTag);
            GameCoroutineService.Run(BlurtMovementSFX(1.5f, 8, 1, 0.25f), Settings.CoreGameCoroutineTag);
            // Slot 4's ReadyToLaunch tag on animator layer 1 alone gates the rest of the intro;
            // the other four blurts are not checked.
            while (!roundBlurts[4].IsCurrentTag(BlurtAnimationNames.ReadyToLaunchTag, 1))
            {
                yield return 0f;
            }

            // The stack idle-break sound follows slot 4 and runs under its own tag, apart from the
            // core game tag.
            GameCoroutineService.Run(BlurtsStackIdleBreakSFX(roundBlurts[4]), "BlurtStackSFX");
            // From here the player must pull the lever: inactivity prompts switch to the knob
            // state, the hand points at the lever and LeverLocked is cleared before the spring
            // animation starts.
            GameInactivityService.State = InactivityState.Knob;

            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.TubeLightsPlayTrigger);

            WorldController.HelpingHand.Show(WorldController.PinballMachine.LeverTransform.position, true);
            this.LeverLocked = false;
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Spring_Pull);

            // Background music starts only on the first round.
            if (PlayerDataService.CurrentRoundIndex == 0)
            {
                GameAudioService.Play(Settings.SfxKeys.Bgmusic);
            }

            yield return 0f;
        }

        /// <summary>
        /// Turns the sun on and branches to the tutorial or the normal word setup. Neither branch
        /// is awaited, so this coroutine ends after one frame while the branch keeps running.
        /// Inactivity is silenced until the branch sets its own state.
        /// </summary>
        protected override IEnumerator<float> CommonIntro()
        {
            // The face reset iterates roundBlurts, so it relies on RoundIntroSequence having
            // filled it.
            ResetBlurtsLookAt();

            WorldController.PinballMachine.SetBool(PinballMachineAnimationNames.Sun_Out_Flag, true);

            if (PlayerDataService.IsTutorialRound)
            {
                GameCoroutineService.Run(this.StartTutorial(), Settings.CoreGameCoroutineTag);
            }
            else
            {
                GameCoroutineService.Run(this.StartRoundIntro(), Settings.CoreGameCoroutineTag);
            }

            GameInactivityService.State = InactivityState.None;
            yield return 0f;
        }

        /// <summary>
        /// Gives the five blurts their words and seats them on their targets, then logs the round
        /// start. After the narration and the fixed words' recital, it opens the flippers, shelves
        /// and slime seat to dragging.
        /// </summary>
        protected override IEnumerator<float> StartRoundIntro()
        {
            _lastAnchorWord = PlayerDataService.CurrentAnchorWord;

            // Slot 1 gets pair 0's first word on trigger 1 and slot 3 gets pair 1's second word on
            // trigger 4. The words left to find are pair 0's second entry for trigger 2 and pair
            // 1's first entry for trigger 3, which are the values CommonWASequence and WA2Sequence
            // compare SoundId against.
            roundBlurts[1].SetBlurtWord(PlayerDataService.CurrentRhymePairs[0][0]);
            roundBlurts[3].SetBlurtWord(PlayerDataService.CurrentRhymePairs[1][1]);
            WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).AddBlurt(roundBlurts[1], false, true);
            WorldController.PinballMachine.GetDropTargetByTriggerNumber(4).AddBlurt(roundBlurts[3], false, true);

            // Only shelf slots 0, 2 and 4 are shuffled. Each slot's shelf is fixed, so this varies
            // which shelf shows which choice. For example, if the list ends as {4, 0, 2}, slot 4
            // on shelf 2 gets pair 0's partner, slot 0 on shelf 3 the distractor, and slot 2 on
            // shelf 1 pair 1's partner.
            List<int> rando = new List<int>() { 0, 2, 4 };

            rando.Shuffle();

            roundBlurts[rando[0]].SetBlurtWord(PlayerDataService.CurrentRhymePairs[0][1]);
            roundBlurts[rando[1]].SetBlurtWord(PlayerDataService.CurrentDistractor);
            roundBlurts[rando[2]].SetBlurtWord(PlayerDataService.CurrentRhymePairs[1][0]);
            // Shelf seating follows the home assignments made in RoundIntroSequence.
            WorldController.PinballMachine.GetDropTargetByShelfNumber(1).AddBlurt(roundBlurts[2], false, true);
            WorldController.PinballMachine.GetDropTargetByShelfNumber(2).AddBlurt(roundBlurts[4], false, true);
            WorldController.PinballMachine.GetDropTargetByShelfNumber(3).AddBlurt(roundBlurts[0], false, true);

            // The start event takes the expected flipper configuration as its target, the current
            // shelf layout as possible choices and the two fixed words as shown values. Its tag is
            // tutorial_round or gameplay_round. _roundStartTime is stamped here and later becomes
            // the round duration.
            RoundStartEvent roundStartEvent = new RoundStartEvent(PlayerDataService.IsTutorialRound ? "tutorial_round" : "gameplay_round", Guid.NewGuid().ToString(), PlayerDataService.CurrentRoundIndex);
            roundStartEvent.SetTargetValue(GetCorrectAnswerConfigurationBoss());
            roundStartEvent.SetPossibleChoices(WorldController.PinballMachine.GetShelfConfiguration());
            roundStartEvent.SetShownValue(new string[] { PlayerDataService.CurrentRhymePairs[0][0], PlayerDataService.CurrentRhymePairs[1][1] });
            LearningAnalyticsService.AddAnalyticsEvent(roundStartEvent);
            _roundStartTime = Time.time;

            // First-round demonstration. The lights and look-ats are scheduled with their own
            // delays and not awaited, so the blurts glance at the left flipper from 1.5 s to 2.5
            // s, the right flipper from 2.5 s to 3.5 s and the slime seat from 5 s to 6 s while
            // the instruction lines play.
            if (PlayerDataService.CurrentRoundIndex == 0)
            {
                WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, 1.5f, useFail: false, lightAttractType:LightAttractTypes.TurnOn);
                WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperRight, 1.5f, useFail: false, lightAttractType:LightAttractTypes.TurnOn);
                WorldController.PinballMachine.TurnAttractOn(LightAttracts.SlimeSeat, 5f, useFail: false, lightAttractType:LightAttractTypes.TurnOn);

                MakeAllBlurtsLookAt(WorldController.PinballMachine.GetLeftFlipperTransform, waitDelay: 1.5f, killLookAfterSeconds: 1f);
                MakeAllBlurtsLookAt(WorldController.PinballMachine.GetRightFlipperTransform, waitDelay: 2.5f, killLookAfterSeconds: 1f);
                MakeAllBlurtsLookAt(WorldController.PinballMachine.GetSlimeFlipperTransform, waitDelay: 5,  killLookAfterSeconds: 1f);

                // A round that is neither rhyming nor alliteration gets no extra instructions
                // here.
                if (PlayerDataService.IsRhymingRound)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Thistimefindtwosetsofrhymingwords, 0.25f);
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Andthewordyoushouldslime, 0.25f);
                }
                else if (PlayerDataService.IsAlliterationRound)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Thistimefindtwosetsofwordsthatstartwiththesamesound, 0.25f);
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Andthewordyoushouldslime, 0.25f);
                }
            }

            // The flipper lights run while the two fixed blurts recite, and are turned off only
            // after BlurtsOnTriggerReciteWords completes.
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Listen, 0.25f);

            WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, useFail: true, cycleDuration: 1.25f, lightAttractType:LightAttractTypes.TurnOn);
            WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperRight, 1.25f, cycleDuration: 1.25f, useFail: true, lightAttractType:LightAttractTypes.TurnOn);
            yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnTriggerReciteWords());

            WorldController.PinballMachine.TurnAttractOff(LightAttracts.FlipperLeft);
            WorldController.PinballMachine.TurnAttractOff(LightAttracts.FlipperRight);
            // Inactivity is set before input opens, so the first idle prompt comes from the
            // WA0Immediate state.
            GameInactivityService.State = InactivityState.WA0Immediate;

            // Every trigger and shelf target is made small first, then the two flipper triggers
            // are made big. Swapping the order would leave the flippers small.
            for (int i = 1; i <= 4; i++)
            {
                WorldController.PinballMachine.GetDropTargetByTriggerNumber(i).ColliderType = BlurtDropTarget.ColliderTypes.Small;
            }
            for (int i = 1; i <= 3; i++)
            {
                WorldController.PinballMachine.GetDropTargetByShelfNumber(i).ColliderType = BlurtDropTarget.ColliderTypes.Small;
            }
            WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).ColliderType = BlurtDropTarget.ColliderTypes.Big;
            WorldController.PinballMachine.GetDropTargetByTriggerNumber(3).ColliderType = BlurtDropTarget.ColliderTypes.Big;

            // These are the targets a blurt may land on: both flippers, all three shelves and the
            // slime seat. Triggers 1 and 4 are left out, so nothing can be dropped onto the fixed
            // words' places.
            var availableFlippers = new BlurtDropTarget[] { WorldController.PinballMachine.GetDropTargetByTriggerNumber(2),
            WorldController.PinballMachine.GetDropTargetByTriggerNumber(3),
            WorldController.PinballMachine.GetDropTargetByShelfNumber(1),
            WorldController.PinballMachine.GetDropTargetByShelfNumber(2),
            WorldController.PinballMachine.GetDropTargetByShelfNumber(3),
            WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger)};

            // Every blurt gets the same targets plus FlipperInt 1 and BlurtCountInt 4, replacing
            // the count of 5 set during the intro.
            foreach (IBlurtController blurt in roundBlurts)
            {
                blurt.SetTargets(availableFlippers);
                blurt.SetInt(BlurtAnimationNames.FlipperInt, 1);
                blurt.SetInt(BlurtAnimationNames.BlurtCountInt, 4);
            }

            // Input opens for all gameplay blurts, then slots 1 and 3 are limited to tapping so
            // the fixed words can be heard but not moved.
            WorldController.SetGameplayBlurtsToAcceptInput(true);
            roundBlurts[1].OnlyAllowTapping = true;
            roundBlurts[3].OnlyAllowTapping = true;
            this.UnlockJustGameplayInput();
            yield return 0f;
        }

        /// <summary>
        /// Prompt for the WA0Immediate inactivity state set at the end of StartRoundIntro.
        /// PromiseUtilities.Sequence runs its steps one after another: shelf wiggle,
        /// telephone-style light on each flipper, then the drag instruction. Rhyming uses a 1.25 s
        /// cycle and alliteration 2.25 s; any other round type resolves at once with no prompt.
        /// </summary>
        protected override IPromise WA0Immediate()
        {
            if (PlayerDataService.IsRhymingRound)
            {
                return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, useFail: false, cycleDuration: 1.25f, lightAttractType: LightAttractTypes.Telephone),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperRight, useFail: false, cycleDuration: 1.25f, lightAttractType: LightAttractTypes.Telephone),
                    () => PlaySound(Settings.NarratorVoKeys.Dragthewordsthatrhymetotheirflippers));
            }
            else if (PlayerDataService.IsAlliterationRound)
            {
                return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, useFail: false, cycleDuration: 2.25f, lightAttractType: LightAttractTypes.Telephone),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperRight, useFail: false, cycleDuration: 2.25f, lightAttractType: LightAttractTypes.Telephone),
                    () => PlaySound(Settings.NarratorVoKeys.Dragthewordsthatstartwiththesamesoundtotheirflippers));
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// Idle prompt at level 0. When BossIsOnlySlimeSeatMissing returns false, the prompt
        /// matches WA0Immediate. When it returns true, the wiggle is delayed 0.6 s, the slime seat
        /// light runs (value 2.5 for rhyming, 3.5 for alliteration) and the narration points at the
        /// slime seat instead of the flippers.
        /// </summary>
        protected override IPromise WA0InactivitySequence()
        {
            if(!WorldController.PinballMachine.BossIsOnlySlimeSeatMissing())
            {
                if (PlayerDataService.IsRhymingRound)
                {
                    return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, useFail: false, cycleDuration: 1.25f, lightAttractType: LightAttractTypes.Telephone),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperRight, useFail: false, cycleDuration: 1.25f, lightAttractType: LightAttractTypes.Telephone),
                        () => PlaySound(Settings.NarratorVoKeys.Dragthewordsthatrhymetotheirflippers));
                }
                else if (PlayerDataService.IsAlliterationRound)
                {
                    return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, useFail: false, cycleDuration: 2.25f, lightAttractType: LightAttractTypes.Telephone),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperRight, useFail: false, cycleDuration: 2.25f, lightAttractType: LightAttractTypes.Telephone),
                        () => PlaySound(Settings.NarratorVoKeys.Dragthewordsthatstartwiththesamesoundtotheirflippers));
                }
            }
            else
            {
                if (PlayerDataService.IsRhymingRound)
                {
                    return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(delay: 0.6f),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.SlimeSeat, 2.5f, useFail: false, lightAttractType: LightAttractTypes.Telephone),
                        () => PlaySound(Settings.NarratorVoKeys.Ifyouthinkthisworddoesntrhymedragithere));
                }
                else if (PlayerDataService.IsAlliterationRound)
                {
                    return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(delay: 0.6f),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.SlimeSeat, 3.5f, useFail: false, lightAttractType: LightAttractTypes.Telephone),
                        () => PlaySound(Settings.NarratorVoKeys.Ifyouthinkthiswordstartswithadifferentsound),
                        () => PlaySound(Settings.NarratorVoKeys.Dragithere));
                }
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// Same prompt as WA0Immediate, used for the WA1Immediate state that WA1Sequence sets at
        /// its end.
        /// </summary>
        protected override IPromise WA1Immediate()
        {
            if (PlayerDataService.IsRhymingRound)
            {
                return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, useFail: false, cycleDuration: 1.25f, lightAttractType: LightAttractTypes.Telephone),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperRight, useFail: false, cycleDuration: 1.25f, lightAttractType: LightAttractTypes.Telephone),
                    () => PlaySound(Settings.NarratorVoKeys.Dragthewordsthatrhymetotheirflippers));
            }
            else if (PlayerDataService.IsAlliterationRound)
            {
                return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, useFail: false, cycleDuration: 2.25f, lightAttractType: LightAttractTypes.Telephone),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperRight, useFail: false, cycleDuration: 2.25f, lightAttractType: LightAttractTypes.Telephone),
                    () => PlaySound(Settings.NarratorVoKeys.Dragthewordsthatstartwiththesamesoundtotheirflippers));
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// Level-1 idle prompt. A flipper whose blurt reports BlurtHasExited after a mid-round
        /// chime gets no light, so only the side still to solve flashes; an empty flipper counts as
        /// unfinished. For example, if trigger 2's blurt has exited, leftSideComplete is true and
        /// only FlipperRight lights. The slime-seat branch matches WA0InactivitySequence, except
        /// alliteration passes 3 instead of 3.5.
        /// </summary>
        protected override IPromise WA1InactivitySequence()
        {
            if(!WorldController.PinballMachine.BossIsOnlySlimeSeatMissing())
            {
                var blurt1 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).GetBlurtInUse();
                var blurt2 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(3).GetBlurtInUse();

                bool leftSideComplete = false;
                bool rightSideComplete = false;
                if(blurt1 != null )
                {
                    leftSideComplete = blurt1.BlurtHasExited;
                }
                if(blurt2 != null)
                {
                    rightSideComplete = blurt2.BlurtHasExited;
                }

                if (PlayerDataService.IsRhymingRound)
                {
                    return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(),
                        () => !leftSideComplete ? WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, useFail: false, cycleDuration: 1.25f, lightAttractType: LightAttractTypes.Telephone): Promise.Resolved(),
                        () => !rightSideComplete ? WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperRight, useFail: false, cycleDuration: 1.25f, lightAttractType: LightAttractTypes.Telephone): Promise.Resolved(),
                        () => PlaySound(Settings.NarratorVoKeys.Dragthewordsthatrhymetotheirflippers));
                }
                else if (PlayerDataService.IsAlliterationRound)
                {
                    return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(),
                        () => !leftSideComplete ? WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, useFail: false, cycleDuration: 2.25f, lightAttractType: LightAttractTypes.Telephone): Promise.Resolved(),
                        () => !rightSideComplete ? WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperRight, useFail: false, cycleDuration: 2.25f, lightAttractType: LightAttractTypes.Telephone): Promise.Resolved(),
                        () => PlaySound(Settings.NarratorVoKeys.Dragthewordsthatstartwiththesamesoundtotheirflippers));
                }
            }
            else
            {
                if (PlayerDataService.IsRhymingRound)
                {
                    return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(delay: 0.6f),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.SlimeSeat, 2.5f, useFail: false, lightAttractType: LightAttractTypes.Telephone),
                        () => PlaySound(Settings.NarratorVoKeys.Ifyouthinkthisworddoesntrhymedragithere));
                }
                else if (PlayerDataService.IsAlliterationRound)
                {
                    return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(delay: 0.6f),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.SlimeSeat, 3f, useFail: false, lightAttractType: LightAttractTypes.Telephone),
                        () => PlaySound(Settings.NarratorVoKeys.Ifyouthinkthiswordstartswithadifferentsound),
                        () => PlaySound(Settings.NarratorVoKeys.Dragithere));
                }
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// Level-2 prompts are narration only; WA2Sequence itself lights the flipper and moves the
        /// helping hand.
        /// </summary>
        protected override IPromise WA2Immediate()
        {
            return PromiseUtilities.Sequence(
                () => PlaySound(Settings.NarratorVoKeys.Dragthiswordtotheflipper));
        }

        protected override IPromise WA2InactivitySequence()
        {
            return PromiseUtilities.Sequence(
                () => PlaySound(Settings.NarratorVoKeys.Dragthiswordhere));
        }

        /// <summary>
        /// Stops a pending check-mark line and puts inactivity back in the WA1Idle state.
        /// </summary>
        protected override void WA1Reset()
        {
            GameAudioService.Stop(Settings.NarratorVoKeys.Tapthecheckmark);
            GameInactivityService.State = InactivityState.WA1Idle;
        }

        /// <summary>
        /// Runs on a correct submission. Pairs not yet scored are recorded, and the round-end show
        /// is chosen by WALevel and bonus status. The round end is then logged, followed by either
        /// the outro or the next round.
        /// </summary>
        protected override IEnumerator<float> CorrectAnswerSequence()
        {
            // The results of these lookups are discarded; only triggers 2 and 3 are used below.
            WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
            IBlurtController blurt2 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).GetBlurtInUse();
            IBlurtController blurt3 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(3).GetBlurtInUse();
            WorldController.PinballMachine.GetDropTargetByTriggerNumber(4).GetBlurtInUse();
            WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse();

            // A pair that already exited after MidRoundChime, or that CommonWASequence marked
            // correct, was recorded at that point; these guards stop it being counted twice.
            if (!blurt2.BlurtHasExited && !_leftPairCorrect)
            {
                var setData = new SlimeTimeAttemptDataPayload()
                {
                    AttemptedSet = WorldController.PinballMachine.GetCurrentFlipperConfigurationBoss1()
                };
                ScoreService.AddAnswered(setData);
            }

            if (!blurt3.BlurtHasExited && !_rightPairCorrect)
            {
                var setData = new SlimeTimeAttemptDataPayload()
                {
                    AttemptedSet = WorldController.PinballMachine.GetCurrentFlipperConfigurationBoss2()
                };
                ScoreService.AddAnsweredRightPair(setData);
            }

            // WALevel 0 means no wrong attempts, so partial credit is added and the full
            // chime-and-slime ending plays. Levels 1 and 2 and above both replay the answer
            // through RoundEndNoPoints. Bonus rounds use their own ending instead.
            if(!PlayerDataService.IsBonusRound)
            {
                if (WALevel == 0)
                {
                    ScoreService.AddPartialCredit();
                    yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(this.RoundEndChimeAndSlimeSequence(), Settings.CoreGameCoroutineTag));
                }
                else if (WALevel == 1)
                {
                    yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(this.RoundEndNoPoints(), Settings.CoreGameCoroutineTag));
                }
                else if (WALevel >= 2)
                {
                    yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(this.RoundEndNoPoints(), Settings.CoreGameCoroutineTag));
                }
            }
            else
            {
                yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(this.CorrectAnswerBonusSequence(), Settings.CoreGameCoroutineTag));
            }

            // Points are 2 for a first-try answer, 1 if a pair was chimed mid-round, and 0
            // otherwise. For example, one wrong try, the left pair chimed by MidRoundChime, then a
            // correct submit gives WALevel 1 and _gotPartialCredit true, so 1 point.
            int? points = 0;
            if (WALevel == 0)
            {
                points = 2;
            }
            else if (_gotPartialCredit == true)
            {
                points = 1;
            }
            
            // Duration is the seconds since _roundStartTime in milliseconds, truncated: 12.3456 s
            // gives 12345. Scaffolding is flagged once WALevel passes 1, and attempts is WALevel +
            // 1, so two wrong tries report 3. The tag is always gameplay_round here.
            RoundEndEvent roundEndEvent = new RoundEndEvent((long)((Time.time - _roundStartTime) * 1000f), points, "gameplay_round", Guid.NewGuid().ToString(), PlayerDataService.CurrentRoundIndex);
            roundEndEvent.SetUsedScaffolding(WALevel > 1);
            roundEndEvent.SetAttempts(WALevel + 1);
            LearningAnalyticsService.AddAnalyticsEvent(roundEndEvent);

            // Score data for the left pair and the right pair are finalised separately.
            ScoreService.PopulateEndActivityRoundData();
            ScoreService.PopulateEndActivityRoundDataRightPair();

            // Once the sun rays are full, the level outro starts and this coroutine stops without
            // advancing _triggerIndex or starting another round.
            if (WorldController.PinballMachine.SunRaysAtMax())
            {
                GameCoroutineService.Run(this.LevelOutroSequence(true), "ST_Outro");
                yield break;
            }
            _triggerIndex++;

            TryStartNextRound();
            yield return 0f;
        }

        /// <summary>
        /// Every round blurt except the one on the slime trigger plays its link animation, so only
        /// the two pairs show as linked.
        /// </summary>
        protected override void UpdateBlurtAnimatorLinkPositions()
        {
            foreach(IBlurtController blurt in roundBlurts)
            {
                if(blurt != WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse())
                {
                    blurt.PlayLinkAnimation(true);
                }
            }
        }

        /// <summary>
        /// Replays the answer after a round that needed help. Each pair not yet exited is recited,
        /// linked and cheered, then the slime-seat word is recited as the odd one. Everything still
        /// on the machine leaves through the half-open door.
        /// </summary>
        protected override IEnumerator<float> RoundEndNoPoints()
        {
            yield return GameCoroutineService.WaitForSeconds(0.5f);

            // The slime-trigger lookup result is discarded; the odd blurt is read from the Dunk
            // target further down.
            IBlurtController blurt1 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
            IBlurtController blurt2 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).GetBlurtInUse();
            IBlurtController blurt3 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(3).GetBlurtInUse();
            IBlurtController blurt4 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(4).GetBlurtInUse();
            WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse();

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Listen, 0.25f);
            
            // Skipped when the left pair already left after MidRoundChime. Positions 0 and 1 are
            // set before the words play, and the link is started only if trigger 1's blurt is not
            // already linked.
            if (!blurt2.BlurtHasExited)
            {
                WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, useFail: true, lightAttractType: LightAttractTypes.TurnOn);

                blurt1.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
                blurt2.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);
                blurt1.PlayWord();
                yield return GameCoroutineService.WaitForSeconds(1.25f);
                blurt2.PlayWord();
                yield return GameCoroutineService.WaitForSeconds(1.25f);
                if (!blurt1.IsLinked())
                {
                    blurt1.PlayLinkAnimation(true);
                    blurt2.PlayLinkAnimation(true);
                }

                if (PlayerDataService.IsRhymingRound)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyrhyme, 0.25f);
                }
                else if (PlayerDataService.IsAlliterationRound)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwiththesamesoundfast, 0.25f);
                }

                blurt1.SetTrigger(BlurtAnimationNames.CATrigger);
                blurt2.SetTrigger(BlurtAnimationNames.CATrigger);
                GameAudioService.Play(Settings.SfxKeys.Blurtscheerinair);

                WorldController.PinballMachine.TurnAttractOff(LightAttracts.FlipperLeft);

                // "And" joins the two explanations only when the right pair is also about to be
                // replayed.
                if (!blurt3.BlurtHasExited)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.And, 0.25f);
                }
            }

            if (!blurt3.BlurtHasExited)
            {
                WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperRight, useFail: true, lightAttractType: LightAttractTypes.TurnOn);

                blurt3.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
                blurt4.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);
                blurt3.PlayWord();
                yield return GameCoroutineService.WaitForSeconds(1.25f);
                blurt4.PlayWord();
                yield return GameCoroutineService.WaitForSeconds(1.25f);
                if (!blurt3.IsLinked())
                {
                    blurt3.PlayLinkAnimation(true);
                    blurt4.PlayLinkAnimation(true);
                }

                // When both pairs are replayed, the second uses the emphasised comparison line.
                // When only the right pair remains, it uses the plain line, like the left branch.
                if (!blurt2.BlurtHasExited)
                {
                    if (PlayerDataService.IsRhymingRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyrhymeemphasized, 0.25f);
                    }
                    else if (PlayerDataService.IsAlliterationRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwiththesamesoundcomparisons, 0.25f);
                    }
                }
                else
                {
                    if (PlayerDataService.IsRhymingRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyrhyme, 0.25f);
                    }
                    else if (PlayerDataService.IsAlliterationRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwiththesamesoundfast, 0.25f);
                    }
                }

                blurt3.SetTrigger(BlurtAnimationNames.CATrigger);
                blurt4.SetTrigger(BlurtAnimationNames.CATrigger);
                GameAudioService.Play(Settings.SfxKeys.Blurtscheerinair);

                WorldController.PinballMachine.TurnAttractOff(LightAttracts.FlipperRight);
            }

            // An unconditional "And" comes before the dunk-target blurt recites its word; the
            // narrator then says it does not fit and asks for a first-time answer.
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.And, 0.25f);
            yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtOnDunkReciteWord());

            if (PlayerDataService.IsRhymingRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Doesnotrhyme, 0.25f);
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Trytofindallthewordsthatrhymetheveryfirsttime, 0.25f);
            }
            else if (PlayerDataService.IsAlliterationRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Startswithadifferentsound, 0.25f);
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Findthewordsthatstartwiththesamesoundtheveryfirsttime, 0.25f);
            }

            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_HalfOpen);
            GameAudioService.Play(Settings.SfxKeys.Swiveldoor);

            // If the Dunk target holds a blurt, it is detached with a RoundOver event, sent off
            // with the wrong-answer exit and hidden 0.45 s later. With an empty target this block
            // is skipped.
            IBlurtController blurtOnSlime = WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.Dunk).GetBlurtInUse();
            if (blurtOnSlime != null)
            {
                blurtOnSlime.CurrentTarget.RemoveBlurt(AnswerChangeEvent.EventType.RoundOver, false, false);
                blurtOnSlime.SetTrigger(BlurtAnimationNames.WA_Exit_Trigger);
                WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Dunk_Flip_Up);
                GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
                GameAudioService.Play(Settings.SfxKeys.Blurtflyoffwa);
                yield return GameCoroutineService.WaitForSeconds(.45f);
                blurtOnSlime.SetBlurtHidden(true);
                WorldController.SetMainCameraZoomedIn(false);
            }

            // Remaining pairs exit at positions 0/1 (left) and 2/3 (right), each with its own
            // lever reset; a pair that already exited is not triggered again. The 4.5 s wait lets
            // the exits play before the door closes.
            if (!blurt2.BlurtHasExited)
            {
                WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.LeftLever2ResetTrigger);

                blurt1.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
                blurt2.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);

                blurt1.SetTrigger(BlurtAnimationNames.ExitTrigger);
                blurt2.SetTrigger(BlurtAnimationNames.ExitTrigger);
            }

            if (!blurt3.BlurtHasExited)
            {
                WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.RightLever2ResetTrigger);

                blurt3.SetInt(BlurtAnimationNames.BlurtPositionInt, 2);
                blurt4.SetInt(BlurtAnimationNames.BlurtPositionInt, 3);

                blurt3.SetTrigger(BlurtAnimationNames.ExitTrigger);
                blurt4.SetTrigger(BlurtAnimationNames.ExitTrigger);
            }

            GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);

            GameCoroutineService.Run(BlurtMovementSFX(2.5f, 9, 2, 0.25f), "ST_BlurtMovementSFX");

            yield return GameCoroutineService.WaitForSeconds(4.5f);

            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_Close);
            GameAudioService.Play(Settings.SfxKeys.Swiveldoor);
            yield return 0f;
        }

        /// <summary>
        /// Full ending for a first-try answer. Both pairs are recited and cheered, all four chime
        /// together, then the slime-seat blurt is dunked, with each dunk step waiting on its
        /// animator tag.
        /// </summary>
        private IEnumerator<float> RoundEndChimeAndSlimeSequence()
        {
            IBlurtController blurtOnSlime = WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.Dunk).GetBlurtInUse();
            IBlurtController blurt1 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
            IBlurtController blurt2 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).GetBlurtInUse();
            IBlurtController blurt3 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(3).GetBlurtInUse();
            IBlurtController blurt4 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(4).GetBlurtInUse();

            // Both pairs use positions 0/1 for the recital; they are renumbered 0 to 3 before the
            // joint chime.
            blurt1.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
            blurt2.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);
            blurt3.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
            blurt4.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);

            yield return GameCoroutineService.WaitForSeconds(.5f);

            blurt1.PlayWord();
            yield return GameCoroutineService.WaitForSeconds(1.25f);
            blurt2.PlayWord();
            yield return GameCoroutineService.WaitForSeconds(1.25f);

            blurt1.PlayLinkAnimation(true);
            blurt2.PlayLinkAnimation(true);

            if (PlayerDataService.IsRhymingRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyrhyme, 0.25f);
            }
            else if (PlayerDataService.IsAlliterationRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Thesewordsstartwiththesamesound, 0.25f);
            }

            blurt1.SetTrigger(BlurtAnimationNames.CATrigger);
            blurt2.SetTrigger(BlurtAnimationNames.CATrigger);
            GameAudioService.Play(Settings.SfxKeys.Blurtscheerinair);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.And, 0.25f);

            blurt3.PlayWord();
            yield return GameCoroutineService.WaitForSeconds(1.25f);
            blurt4.PlayWord();
            yield return GameCoroutineService.WaitForSeconds(1.25f);

            blurt3.PlayLinkAnimation(true);
            blurt4.PlayLinkAnimation(true);

            if (PlayerDataService.IsRhymingRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyrhymeemphasized, 0.25f);
            }
            else if (PlayerDataService.IsAlliterationRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwiththesamesoundcomparisons, 0.25f);
            }

            blurt3.SetTrigger(BlurtAnimationNames.CATrigger);
            blurt4.SetTrigger(BlurtAnimationNames.CATrigger);
            GameAudioService.Play(Settings.SfxKeys.Blurtscheerinair);

            // The odd blurt watches trigger 1's blurt through the chime; its face is reset before
            // the dunk.
            blurtOnSlime.LookAt(blurt1.FaceTransform);

            blurt1.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
            blurt2.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);
            blurt3.SetInt(BlurtAnimationNames.BlurtPositionInt, 2);
            blurt4.SetInt(BlurtAnimationNames.BlurtPositionInt, 3);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Timeforachime, 0.25f);

            // Awaited, so the lever resets and exits start only after trigger 1's blurt is back to
            // idle.
            yield return GameCoroutineService.WaitUntilDone(LaunchBlurtsToChimeFull());

            // Both levers reset and all four pair blurts exit together, then the door half-opens.
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.LeftLever2ResetTrigger);
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.RightLever2ResetTrigger);
            GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);

            blurt1.SetTrigger(BlurtAnimationNames.ExitTrigger);
            blurt2.SetTrigger(BlurtAnimationNames.ExitTrigger);
            blurt3.SetTrigger(BlurtAnimationNames.ExitTrigger);
            blurt4.SetTrigger(BlurtAnimationNames.ExitTrigger);

            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_HalfOpen);
            GameAudioService.Play(Settings.SfxKeys.Swiveldoor);

            GameCoroutineService.Run(BlurtMovementSFX(2f, 12, 2, 0.25f), "ST_BlurtMovementSFX");

            // The camera pans to the slime and the closing line starts without waiting, so the
            // dunk plays under it.
            WorldController.CameraSetSlimePan(true);
            GameAudioService.Play(Settings.NarratorVoKeys.Andslime);

            blurtOnSlime.ResetFace();
            // Each stage polls once per frame, with no timeout, for a layer-1 tag on the dunked
            // blurt and fires the matching effect. StartFalling lowers the shelf; HitPool starts
            // bits, splash and sounds; SlimePuddle1 shows the puddle; SlimeParticles swaps bits
            // for shake particles; PuddlePlay plays the puddle; SlimeFinished hides the blurt.
            // Each tag must be current when its loop checks it, or the sequence waits there.
            if (blurtOnSlime != null)
            {
                blurtOnSlime.CurrentTarget.RemoveBlurt(AnswerChangeEvent.EventType.RoundOver, false, false);
                blurtOnSlime.SetTrigger(BlurtAnimationNames.DunkTrigger);
                while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.StartFallingTag, 1))
                {
                    yield return 0f;
                }
                GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
                WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.DunkShelf_Down);
                GameAudioService.Play(Settings.SfxKeys.Blurtgasp);

                while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.HitPoolTag, 1))
                {
                    yield return 0f;
                }

                blurtOnSlime.EnableSlimeBits(true);
                PlaySound(Settings.SfxKeys.Slimedrop, false, false);

                WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.DunkShelf_Up);
                WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Pool_Shake);
                WorldController.PinballMachine.PlayDunkSplashFX();

                // Reaction, movement and shake sounds are scheduled 1, 2.35, 2.75 and 3.15 s after
                // the splash, none awaited.
                PlayDelayedSound(Settings.SfxKeys.Blurtreaction, 1f);
                PlayDelayedSound(Settings.SfxKeys.Blurtmovement, 2.35f);
                PlayDelayedSound(Settings.SfxKeys.Blurtmovement, 2.75f);
                PlayDelayedSound(Settings.SfxKeys.Blurtshake, 3.15f);

                GameCoroutineService.Run(BlurtMovementSFX(4f, 5, 1, 0.25f), "ST_BlurtMovementSFX");

                while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.SlimeExitingTag, 1))
                {
                    yield return 0f;
                }

                while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.SlimePuddle1Tag, 1))
                {
                    yield return 0f;
                }

                WorldController.PinballMachine.SetPuddleTrigger(PuddleAnimationNames.OnTrigger, 1);

                while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.SlimeParticlesTag, 1))
                {
                    yield return 0f;
                }

                blurtOnSlime.EnableShakeParticles(true);
                blurtOnSlime.EnableSlimeBits(false);

                while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.PuddlePlayTag, 1))
                {
                    yield return 0f;
                }

                WorldController.PinballMachine.SetPuddleTrigger(PuddleAnimationNames.PlayTrigger, 1);

                while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.SlimeFinishedTag, 1))
                {
                    yield return 0f;
                }

                blurtOnSlime.SetBlurtHidden(true);
            }

            WorldController.CameraSetSlimePan(false);

            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_Close);
            GameAudioService.Play(Settings.SfxKeys.Swiveldoor);

            // The round ends only after the congratulation line from GetNarratorCongratsAudio has
            // finished.
            yield return WaitUntilSoundDone(GetNarratorCongratsAudio(), 0.25f);
        }

        /// <summary>
        /// Joint chime for the four pair blurts. Each one is launched, trigger 1's blurt is awaited
        /// at the chime, the boss sun ray is added, and that blurt must return to idle before the
        /// shelf and shadow go out.
        /// </summary>
        private IEnumerator<float> LaunchBlurtsToChimeFull()
        {
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Shelf_In);
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.ShadowInTrigger);

            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.LeftLever2Flip);
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.RightLever2Flip);

            WorldController.SetCameraChimePan(true);
            GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
            GameAudioService.Play(Settings.SfxKeys.Blurtsholdhands2);

            IBlurtController blurt1 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
            // Each round blurt except the slime trigger's runs its own launch-and-reset coroutine
            // in parallel, and the loop does not wait for them. Comparing against the slime
            // trigger's blurt is what leaves the odd word out.
            foreach(IBlurtController blurt in roundBlurts)
            {
                if(blurt != WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse())
                {
                    GameCoroutineService.Run(WaitForBlurtToFinishChiming(blurt), Settings.CoreGameCoroutineTag);
                }
            }

            // Trigger 1's blurt is the timing reference for the ding, the sun hit and the new ray.
            while (!blurt1.IsCurrentTag(BlurtAnimationNames.ChimeTag, 1))
            {
                yield return 0f;
            }

            GameAudioService.Play(Settings.SfxKeys.Slimetimechimehitding);
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.SunHit4blurtsTrigger);
            // The sound index is half the current ray count plus one, using integer division: 5
            // rays give 3 and 6 rays give 4. It is read before AddSunRayBoss runs.
            GameAudioService.Play(string.Format(Settings.SfxKeys.Sunbeamformat, (WorldController.PinballMachine.GetTotalSunrays / 2) + 1));

            yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.AddSunRayBoss());

            while (!blurt1.IsCurrentTag(BlurtAnimationNames.IdleTag, 1))
            {
                yield return 0f;
            }

            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Shelf_Out);
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.ShadowOutTrigger);
        }

        /// <summary>
        /// Chime for a single correct pair found after a wrong answer. It grants partial credit,
        /// recites and chimes the pair and adds one sun ray. It then sends the pair out, marks both
        /// blurts exited and narrows every round blurt's targets to the other flipper, the shelves
        /// and the slime seat.
        /// </summary>
        private IEnumerator<float> MidRoundChime(bool leftFlipper)
        {
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Shelf_In);

            IBlurtController blurt1 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
            IBlurtController blurt2 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).GetBlurtInUse();
            IBlurtController blurt3 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(3).GetBlurtInUse();
            IBlurtController blurt4 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(4).GetBlurtInUse();

            // The flag feeds the 1-point case in CorrectAnswerSequence, while ScoreService keeps
            // its own partial-credit record.
            _gotPartialCredit = true;
            ScoreService.AddPartialCredit();

            if (leftFlipper)
            {
                blurt1.PlayWord();
                yield return GameCoroutineService.WaitForSeconds(1.25f);
                blurt2.PlayWord();
                yield return GameCoroutineService.WaitForSeconds(1.25f);
                blurt1.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
                blurt2.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);
                blurt1.PlayLinkAnimation(true);
                blurt2.PlayLinkAnimation(true);

                // One frame passes after the link animation starts, before the narration.
                yield return 0;

                if (PlayerDataService.IsRhymingRound)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyrhyme, 0.25f);
                }
                else if (PlayerDataService.IsAlliterationRound)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwiththesamesound, 0.25f);
                }

                blurt1.SetTrigger(BlurtAnimationNames.CATrigger);
                blurt2.SetTrigger(BlurtAnimationNames.CATrigger);
                GameAudioService.Play(Settings.SfxKeys.Blurtscheerinair);

                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Yougotachime, 0.25f);

                GameCoroutineService.Run(WaitForBlurtToFinishChiming(blurt1), Settings.CoreGameCoroutineTag);
                GameCoroutineService.Run(WaitForBlurtToFinishChiming(blurt2), Settings.CoreGameCoroutineTag);

                WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.LeftLever2Flip);
                GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
                GameAudioService.Play(Settings.SfxKeys.Blurtsholdhands2);
            }
            else
            {
                blurt3.PlayWord();
                yield return GameCoroutineService.WaitForSeconds(1.25f);
                blurt4.PlayWord();
                yield return GameCoroutineService.WaitForSeconds(1.25f);
                blurt3.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
                blurt4.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);
                blurt3.PlayLinkAnimation(true);
                blurt4.PlayLinkAnimation(true);

                yield return 0;

                // The right pair is linked at positions 0/1, then renumbered 2/3 a frame later,
                // before the chime starts.
                blurt3.SetInt(BlurtAnimationNames.BlurtPositionInt, 2);
                blurt4.SetInt(BlurtAnimationNames.BlurtPositionInt, 3);

                if (PlayerDataService.IsRhymingRound)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyrhyme, 0.25f);
                }
                else if (PlayerDataService.IsAlliterationRound)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwiththesamesound, 0.25f);
                }

                blurt3.SetTrigger(BlurtAnimationNames.CATrigger);
                blurt4.SetTrigger(BlurtAnimationNames.CATrigger);
                GameAudioService.Play(Settings.SfxKeys.Blurtscheerinair);

                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Yougotachime, 0.25f);

                GameCoroutineService.Run(WaitForBlurtToFinishChiming(blurt3), Settings.CoreGameCoroutineTag);
                GameCoroutineService.Run(WaitForBlurtToFinishChiming(blurt4), Settings.CoreGameCoroutineTag);

                WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.RightLever2Flip);

                GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
                GameAudioService.Play(Settings.SfxKeys.Blurtsholdhands2);
            }

            WorldController.SetCameraChimePan(true);

            // Trigger 1's blurt times the left chime and trigger 3's blurt the right one.
            IBlurtController blurtToWaitFor = leftFlipper ? blurt1 : blurt3;
            while (!blurtToWaitFor.IsCurrentTag(BlurtAnimationNames.ChimeTag, 1))
            {
                yield return 0f;
            }

            GameAudioService.Play(Settings.SfxKeys.Slimetimechimehitding);
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Sun_Hit);
            GameAudioService.Play(string.Format(Settings.SfxKeys.Sunbeamformat, (WorldController.PinballMachine.GetTotalSunrays / 2) + 1));

            yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.AddSunRay());

            while (!blurtToWaitFor.IsCurrentTag(BlurtAnimationNames.IdleTag, 1))
            {
                yield return 0f;
            }

            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Shelf_Out);
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.ShadowOutTrigger);

            if (leftFlipper)
            {
                blurt1.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
                blurt2.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);

                WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.LeftLever2ResetTrigger);
                GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
                blurt1.SetTrigger(BlurtAnimationNames.ExitTrigger);
                blurt2.SetTrigger(BlurtAnimationNames.ExitTrigger);
                // Turning colliders off and setting BlurtHasExited takes the finished pair out of
                // play. CommonWASequence, WA1InactivitySequence, WA2Sequence, RoundEndNoPoints and
                // CorrectAnswerSequence all check this flag before touching a pair.
                blurt1.SetColliderEnabled(false);
                blurt2.SetColliderEnabled(false);
                blurt1.BlurtHasExited = true;
                blurt2.BlurtHasExited = true;

                // Trigger 2 is dropped from the targets, leaving the right flipper, the three
                // shelves and the slime seat.
                var availableFlippersMidGame = new BlurtDropTarget[] { WorldController.PinballMachine.GetDropTargetByTriggerNumber(3),
                WorldController.PinballMachine.GetDropTargetByShelfNumber(1),
                WorldController.PinballMachine.GetDropTargetByShelfNumber(2),
                WorldController.PinballMachine.GetDropTargetByShelfNumber(3),
                WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger) };

                foreach (IBlurtController blurt in roundBlurts)
                {
                    blurt.SetTargets(availableFlippersMidGame);
                }
            }
            else
            {
                blurt3.SetInt(BlurtAnimationNames.BlurtPositionInt, 2);
                blurt4.SetInt(BlurtAnimationNames.BlurtPositionInt, 3);

                WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.RightLever2ResetTrigger);
                GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
                blurt3.SetTrigger(BlurtAnimationNames.ExitTrigger);
                blurt4.SetTrigger(BlurtAnimationNames.ExitTrigger);
                blurt3.SetColliderEnabled(false);
                blurt4.SetColliderEnabled(false);
                blurt3.BlurtHasExited = true;
                blurt4.BlurtHasExited = true;

                // Trigger 3 is dropped from the targets, leaving the left flipper, the three
                // shelves and the slime seat.
                var availableFlippersMidGame = new BlurtDropTarget[] {
                WorldController.PinballMachine.GetDropTargetByTriggerNumber(2),
                WorldController.PinballMachine.GetDropTargetByShelfNumber(1),
                WorldController.PinballMachine.GetDropTargetByShelfNumber(2),
                WorldController.PinballMachine.GetDropTargetByShelfNumber(3),
                WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger) };

                foreach (IBlurtController blurt in roundBlurts)
                {
                    blurt.SetTargets(availableFlippersMidGame);
                }
            }

            WorldController.SetCameraChimePan(false);
        }

        /// <summary>
        /// Fires the chime launch, polls once per frame until layer 1 reaches EndChime, then sends
        /// the blurt back to idle. Several of these run side by side, one per chiming blurt.
        /// </summary>
        private IEnumerator<float> WaitForBlurtToFinishChiming(IBlurtController blurt)
        {
            blurt.SetTrigger(BlurtAnimationNames.ChimeLaunchTrigger);

            while (!blurt.IsCurrentTag(BlurtAnimationNames.EndChimeTag, 1))
            {
                yield return 0f;
            }

            blurt.SetTrigger(BlurtAnimationNames.ResetToIdleTrigger);
        }

        /// <summary>
        /// Handles a wrong submission. WALevel is raised and a wrong attempt recorded first. At
        /// level 1, a flipper holding its correct partner is chimed and the other side retried,
        /// while with no correct pair WA1Sequence explains both. From level 2, WA2Sequence guides
        /// the player either way.
        /// </summary>
        protected override IEnumerator<float> CommonWASequence()
        {
            bool FlipperOneCorrect = false;
            bool FlipperTwoCorrect = false;
            IncrementWALevel();
            ScoreService.AddWrongAttempt();

            IBlurtController blurt1 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
            IBlurtController blurt2 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).GetBlurtInUse();
            IBlurtController blurt3 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(3).GetBlurtInUse();
            IBlurtController blurt4 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(4).GetBlurtInUse();
            IBlurtController slimeBlurt = WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse();

            // The left pair is correct when trigger 2's blurt has not exited and its SoundId
            // equals pair 0's second entry. This check comes first, so the right side is examined
            // only when the left one is not correct.
            if (!blurt2.BlurtHasExited && blurt2.SoundId == PlayerDataService.CurrentRhymePairs[0][1])
            {
                FlipperOneCorrect = true;
                _leftPairCorrect = true;
                // Both current configurations are recorded, right first and then left, before the
                // left pair chimes.
                if(WALevel == 1)
                {
                    var setData = new SlimeTimeAttemptDataPayload()
                    {
                        AttemptedSet = WorldController.PinballMachine.GetCurrentFlipperConfigurationBoss2()
                    };
                    ScoreService.AddAnsweredRightPair(setData);

                    var setData1 = new SlimeTimeAttemptDataPayload()
                    {
                        AttemptedSet = WorldController.PinballMachine.GetCurrentFlipperConfigurationBoss1()
                    };
                    ScoreService.AddAnswered(setData1);

                    // MidRoundChime marks the left pair exited and narrows all targets before this
                    // sequence continues.
                    yield return GameCoroutineService.WaitUntilDone(MidRoundChime(leftFlipper: true));

                    WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_HalfOpen);
                    GameAudioService.Play(Settings.SfxKeys.Swiveldoor);

                    yield return GameCoroutineService.WaitForSeconds(1f);

                    WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperRight, useFail: true, lightAttractType: LightAttractTypes.TurnOn);

                    if (PlayerDataService.IsRhymingRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Listentotheendingsoundswhisper, 0.25f);
                    }
                    else if (PlayerDataService.IsAlliterationRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Listentothestartingsoundswhisper, 0.25f);
                    }
                    
                    // The right pair is demonstrated. Each word plays with its link, and the wait
                    // is the value PlayWord returns plus 1 s.
                    yield return GameCoroutineService.WaitForSeconds(blurt3.PlayWord(withLink: true));
                    yield return GameCoroutineService.WaitForSeconds(1f);
                    yield return GameCoroutineService.WaitForSeconds(blurt4.PlayWord(withLink: true));
                    yield return GameCoroutineService.WaitForSeconds(1f);

                    WorldController.PinballMachine.TurnAttractOff(LightAttracts.FlipperRight);

                    if (PlayerDataService.IsRhymingRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyendwiththedifferentsounds, 0.25f);
                    }
                    else if (PlayerDataService.IsAlliterationRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwithdifferentsounds, 0.25f);
                    }

                    GameAudioService.Play(Settings.SfxKeys.Blurtchorusemotegasp);

                    // The wrong pair is pushed apart by BlurtSeparateAmount over 0.25 s: trigger
                    // 3's blurt to the left, trigger 4's blurt to the right.
                    blurt3.Transform.DOMove(blurt3.Transform.position + Vector3.left * BlurtSeparateAmount, .25f);
                    blurt4.Transform.DOMove(blurt4.Transform.position + Vector3.right * BlurtSeparateAmount, .25f);
                    blurt3.SetTrigger(BlurtAnimationNames.WATrigger);
                    blurt4.SetTrigger(BlurtAnimationNames.WATrigger);

                    yield return GameCoroutineService.WaitForSeconds(1f);

                    if (PlayerDataService.IsRhymingRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Sotheydontrhyme, 0.25f);
                    }

                    WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_Close);
                    GameAudioService.Play(Settings.SfxKeys.Swiveldoor);

                    // Trigger 3's blurt and the slime-seat blurt go back home so the player can
                    // place them again. Trigger 4's blurt holds a fixed word, so it is only slid
                    // back left to undo its shift.
                    blurt3.JumpToHomeLocator();
                    slimeBlurt.JumpToHomeLocator();

                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Letstrytheseagain, 0.25f);

                    blurt4.Transform.DOMove(blurt4.Transform.position + Vector3.left * BlurtSeparateAmount, .25f);

                    // Input reopens with idle prompts in the WA1Idle state, and the Done button
                    // unlocks for the next submission.
                    GameInactivityService.State = InactivityState.WA1Idle;
                    WorldController.SetGameplayBlurtsToAcceptInput(true);
                    DoneButtonLocked = false;
                }
                else if(WALevel >= 2)
                {
                    // From level 2 on, both configurations are recorded and WA2Sequence guides
                    // whatever pair is still open.
                    var setData = new SlimeTimeAttemptDataPayload()
                    {
                        AttemptedSet = WorldController.PinballMachine.GetCurrentFlipperConfigurationBoss2()
                    };
                    ScoreService.AddAnsweredRightPair(setData);

                    var setData1 = new SlimeTimeAttemptDataPayload()
                    {
                        AttemptedSet = WorldController.PinballMachine.GetCurrentFlipperConfigurationBoss1()
                    };
                    ScoreService.AddAnswered(setData1);

                    yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WA2Sequence(), "SlimeTimeWA2Sequence"));
                }
            }
            else if (!blurt3.BlurtHasExited && blurt3.SoundId == PlayerDataService.CurrentRhymePairs[1][0])
            {
                // The right pair is correct when trigger 3's blurt carries pair 1's first entry.
                // This branch mirrors the left one: trigger 2's blurt and the slime blurt go home,
                // and trigger 1's blurt slides back right.
                FlipperTwoCorrect = true;
                _rightPairCorrect = true;
                if(WALevel == 1)
                {
                    var setData = new SlimeTimeAttemptDataPayload()
                    {
                        AttemptedSet = WorldController.PinballMachine.GetCurrentFlipperConfigurationBoss1()
                    };
                    ScoreService.AddAnswered(setData);

                    var setData1 = new SlimeTimeAttemptDataPayload()
                    {
                        AttemptedSet = WorldController.PinballMachine.GetCurrentFlipperConfigurationBoss2()
                    };
                    ScoreService.AddAnsweredRightPair(setData1);

                    yield return GameCoroutineService.WaitUntilDone(MidRoundChime(leftFlipper: false));

                    WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_HalfOpen);
                    GameAudioService.Play(Settings.SfxKeys.Swiveldoor);

                    yield return GameCoroutineService.WaitForSeconds(1f);

                    WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, useFail: true,  lightAttractType: LightAttractTypes.TurnOn);

                    if(PlayerDataService.IsRhymingRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Listentotheendingsoundswhisper, 0.25f);
                    }
                    else if (PlayerDataService.IsAlliterationRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Listentothestartingsoundswhisper, 0.25f);
                    }
                    
                    yield return GameCoroutineService.WaitForSeconds(blurt1.PlayWord(withLink: true));
                    yield return GameCoroutineService.WaitForSeconds(1f);
                    yield return GameCoroutineService.WaitForSeconds(blurt2.PlayWord(withLink: true));
                    yield return GameCoroutineService.WaitForSeconds(1f);

                    WorldController.PinballMachine.TurnAttractOff(LightAttracts.FlipperLeft);

                    if (PlayerDataService.IsRhymingRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyendwiththedifferentsounds, 0.25f);
                    }
                    else if (PlayerDataService.IsAlliterationRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwithdifferentsounds, 0.25f);
                    }

                    GameAudioService.Play(Settings.SfxKeys.Blurtchorusemotegasp);

                    blurt1.Transform.DOMove(blurt1.Transform.position + Vector3.left * BlurtSeparateAmount, .25f);
                    blurt2.Transform.DOMove(blurt2.Transform.position + Vector3.right * BlurtSeparateAmount, .25f);
                    blurt1.SetTrigger(BlurtAnimationNames.WATrigger);
                    blurt2.SetTrigger(BlurtAnimationNames.WATrigger);

                    yield return GameCoroutineService.WaitForSeconds(1f);

                    if(PlayerDataService.IsRhymingRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Sotheydontrhyme, 0.25f);
                    }

                    WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_Close);
                    GameAudioService.Play(Settings.SfxKeys.Swiveldoor);

                    blurt2.JumpToHomeLocator();
                    slimeBlurt.JumpToHomeLocator();

                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Letstrytheseagain, 0.25f);

                    blurt1.Transform.DOMove(blurt1.Transform.position + Vector3.right * BlurtSeparateAmount, .25f);

                    GameInactivityService.State = InactivityState.WA1Idle;
                    WorldController.SetGameplayBlurtsToAcceptInput(true);
                    DoneButtonLocked = false;
                }
                else if(WALevel >= 2)
                {
                    var setData = new SlimeTimeAttemptDataPayload()
                    {
                        AttemptedSet = WorldController.PinballMachine.GetCurrentFlipperConfigurationBoss1()
                    };
                    ScoreService.AddAnswered(setData);

                    var setData1 = new SlimeTimeAttemptDataPayload()
                    {
                        AttemptedSet = WorldController.PinballMachine.GetCurrentFlipperConfigurationBoss2()
                    };
                    ScoreService.AddAnsweredRightPair(setData1);

                    yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WA2Sequence(), "SlimeTimeWA2Sequence"));
                }
            }
            else
            {
                // No flipper holds its partner, so every pair not yet exited is recorded;
                // BlurtHasExited alone decides on this path. Level 1 then runs WA1Sequence and
                // later levels run WA2Sequence.
                if (!FlipperOneCorrect && !blurt2.BlurtHasExited)
                {
                    var setData = new SlimeTimeAttemptDataPayload()
                    {
                        AttemptedSet = WorldController.PinballMachine.GetCurrentFlipperConfigurationBoss1()
                    };
                    ScoreService.AddAnswered(setData);
                }
                if (!FlipperTwoCorrect && !blurt3.BlurtHasExited)
                {
                    var setData1 = new SlimeTimeAttemptDataPayload()
                    {
                        AttemptedSet = WorldController.PinballMachine.GetCurrentFlipperConfigurationBoss2()
                    };
                    ScoreService.AddAnsweredRightPair(setData1);
                }
                if(WALevel == 1)
                {
                    yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WA1Sequence(), "SlimeTimeWA1Sequence"));
                }
                else if(WALevel >= 2)
                {
                    yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WA2Sequence(), "SlimeTimeWA2Sequence"));
                }

            }

            // A final 1 s pause closes every branch.
            yield return GameCoroutineService.WaitForSeconds(1f);
        }

        /// <summary>
        /// First-level explanation when no pair was right. Each pair's words are played, the
        /// narrator says they differ and the blurts are pushed apart. The wrong placements are then
        /// sent home for a retry.
        /// </summary>
        protected override IEnumerator<float> WA1Sequence()
        {
            yield return GameCoroutineService.WaitForSeconds(.5f);

            // The analytics key is "WAF_" followed by the whisper line's key; any round that is
            // not rhyming uses the starting-sounds key.
            var feedbackEvent = new FeedbackEvent(string.Format("WAF_{0}", PlayerDataService.IsRhymingRound ? Settings.NarratorVoKeys.Listentotheendingsoundswhisper : Settings.NarratorVoKeys.Listentothestartingsoundswhisper), WALevel);
            LearningAnalyticsService.AddAnalyticsEvent(feedbackEvent);

            WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, useFail: true, lightAttractType: LightAttractTypes.TurnOn);

            yield return WaitUntilSoundDone(PlayerDataService.IsRhymingRound ? Settings.NarratorVoKeys.Listentotheendingsoundswhisper : Settings.NarratorVoKeys.Listentothestartingsoundswhisper, 0.25f);

            IBlurtController blurt1 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
            IBlurtController blurt2 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).GetBlurtInUse();
            IBlurtController blurt3 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(3).GetBlurtInUse();
            IBlurtController blurt4 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(4).GetBlurtInUse();
            IBlurtController slimeBlurt = WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse();

            yield return GameCoroutineService.WaitForSeconds(blurt1.PlayWord(withLink: true));
            yield return GameCoroutineService.WaitForSeconds(1f);
            yield return GameCoroutineService.WaitForSeconds(blurt2.PlayWord(withLink: true));
            yield return GameCoroutineService.WaitForSeconds(1f);

            if (PlayerDataService.IsRhymingRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theseendwithdifferentsounds, 0.25f);
            }
            else if (PlayerDataService.IsAlliterationRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Thesewordsstartwithdifferentsoundsemphasized, 0.25f);
            }

            // Trigger 1's blurt shifts left and trigger 2's blurt right, each by
            // BlurtSeparateAmount over 0.25 s.
            blurt1.SetTrigger(BlurtAnimationNames.WATrigger);
            blurt2.SetTrigger(BlurtAnimationNames.WATrigger);

            blurt1.Transform.DOMove(blurt1.Transform.position + Vector3.left * BlurtSeparateAmount, .25f);
            blurt2.Transform.DOMove(blurt2.Transform.position + Vector3.right * BlurtSeparateAmount, .25f);

            GameAudioService.Play(Settings.SfxKeys.Blurtchorusemotegasp);

            yield return GameCoroutineService.WaitForSeconds(1f);

            if (PlayerDataService.IsRhymingRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Sotheydontrhyme, 0.25f);
            }

            WorldController.PinballMachine.TurnAttractOff(LightAttracts.FlipperLeft);

            // Trigger 2's wrong partner goes home, while trigger 1's blurt stays shifted until the
            // end.
            blurt2.JumpToHomeLocator();

            WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperRight, useFail: true, lightAttractType: LightAttractTypes.TurnOn);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.And, 0.25f);

            yield return GameCoroutineService.WaitForSeconds(blurt3.PlayWord(withLink: true));
            yield return GameCoroutineService.WaitForSeconds(1f);
            yield return GameCoroutineService.WaitForSeconds(blurt4.PlayWord(withLink: true));
            yield return GameCoroutineService.WaitForSeconds(1f);

            if (PlayerDataService.IsRhymingRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyendwiththedifferentsounds, 0.25f);
            }
            else if (PlayerDataService.IsAlliterationRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwithdifferentsoundsalt, 0.25f);
            }

            blurt3.SetTrigger(BlurtAnimationNames.WATrigger);
            blurt4.SetTrigger(BlurtAnimationNames.WATrigger);

            blurt3.Transform.DOMove(blurt3.Transform.position + Vector3.left * BlurtSeparateAmount, .25f);
            blurt4.Transform.DOMove(blurt4.Transform.position + Vector3.right * BlurtSeparateAmount, .25f);

            GameAudioService.Play(Settings.SfxKeys.Blurtchorusemotegasp);

            yield return GameCoroutineService.WaitForSeconds(1f);

            if (PlayerDataService.IsRhymingRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Sotheydontrhymeeither, 0.25f);
            }

            WorldController.PinballMachine.TurnAttractOff(LightAttracts.FlipperRight);

            // Trigger 3's blurt and the slime-seat blurt go home. Trigger 4's blurt then slides
            // back left and trigger 1's back right, undoing the shifts on the two fixed words that
            // were not sent home.
            blurt3.JumpToHomeLocator();
            slimeBlurt.JumpToHomeLocator();

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Tryagain, 0.25f);

            GameInactivityService.State = InactivityState.WA1Immediate;
            blurt4.Transform.DOMove(blurt4.Transform.position + Vector3.left * BlurtSeparateAmount, .25f);
            blurt1.Transform.DOMove(blurt1.Transform.position + Vector3.right * BlurtSeparateAmount, .25f);
            WorldController.SetGameplayBlurtsToAcceptInput(true);
            this.DoneButtonLocked = false;
        }

        /// <summary>
        /// Second-level guidance. Wrong flipper blurts go home, and each unfinished pair is
        /// replayed with its correct partner. The player is walked through dragging any partner not
        /// yet placed; the distractor then moves to the slime seat and the Done button is offered.
        /// </summary>
        protected override IEnumerator<float> WA2Sequence()
        {
            // Rhyming uses the ending-sounds line and every other round the comparison line. The
            // same key tags the analytics event.
            string voLine = PlayerDataService.IsRhymingRound ? Settings.NarratorVoKeys.Theyendwiththesamesounds : Settings.NarratorVoKeys.Theystartwiththesamesoundcomparisons;
            yield return GameCoroutineService.WaitForSeconds(1f);

            var feedbackEvent = new FeedbackEvent(string.Format("WAF_{0}", voLine), WALevel);
            LearningAnalyticsService.AddAnalyticsEvent(feedbackEvent);

            IBlurtController blurt1 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
            IBlurtController blurt2 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).GetBlurtInUse();
            IBlurtController blurt3 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(3).GetBlurtInUse();
            IBlurtController blurt4 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(4).GetBlurtInUse();
            WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse();

            // A flipper blurt whose SoundId is not its pair's partner goes home, while a correct
            // one stays.
            if (!blurt2.BlurtHasExited && blurt2.SoundId != PlayerDataService.CurrentRhymePairs[0][1])
            {
                blurt2.JumpToHomeLocator();
            }

            if(!blurt3.BlurtHasExited && blurt3.SoundId != PlayerDataService.CurrentRhymePairs[1][0])
            {
                blurt3.JumpToHomeLocator();
            }

            yield return GameCoroutineService.WaitForSeconds(1f);

            // blurt2 is replaced by the round blurt carrying pair 0's second entry, wherever it
            // sits. If several match, the last one wins; if none does, it keeps the flipper's
            // blurt.
            if (!blurt2.BlurtHasExited)
            {
                foreach(IBlurtController blurt in roundBlurts)
                {
                    if(blurt.SoundId == PlayerDataService.CurrentRhymePairs[0][1])
                    {
                        blurt2 = blurt;
                    }
                }

                yield return GameCoroutineService.WaitForSeconds(blurt1.PlayWord(withLink: true));
                yield return GameCoroutineService.WaitForSeconds(1f);
                yield return GameCoroutineService.WaitForSeconds(blurt2.PlayWord(withLink: true));
                yield return GameCoroutineService.WaitForSeconds(1f);

                // Skipped when CommonWASequence already found this pair correct; otherwise the
                // player must drag the partner in.
                if (!_leftPairCorrect)
                {
                    yield return WaitUntilSoundDone(voLine, 0.25f);
                    if (PlayerDataService.IsRhymingRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Sotheyrhymebackup, 0.25f);
                    }

                    GameInactivityService.State = InactivityState.WA2Immediate;
                    WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, useFail: false, lightAttractType: LightAttractTypes.Telephone);

                    BlurtDropTarget availableFlippers = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2);
                    WorldController.HelpingHand.TweenFromTo(blurt2.CenterPosition, availableFlippers.transform.parent.position, 2f, false, true);

                    // Every round blurt is limited to taps, then the partner alone becomes
                    // draggable, only onto trigger 2, which is enlarged.
                    foreach (IBlurtController blurt in roundBlurts)
                    {
                        blurt.SetToAcceptInput(true);
                        blurt.OnlyAllowTapping = true;
                    }

                    blurt2.OnlyAllowTapping = false;
                    blurt2.SetTargets(new BlurtDropTarget[] { availableFlippers });
                    availableFlippers.ColliderType = BlurtDropTarget.ColliderTypes.Big;

                    // Polls once per frame, with no timeout, until the partner sits on trigger 2.
                    while (blurt2.CurrentTarget != availableFlippers)
                    {
                        yield return 0f;
                    }

                    GameInactivityService.State = InactivityState.None;
                    blurt2.SetToAcceptInput(false);
                    WorldController.PinballMachine.TurnAllAttractsOff();
                    WorldController.HelpingHand.Hide();
                    yield return GameCoroutineService.WaitForSeconds(1f);
                }

                blurt1.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
                blurt2.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);

                blurt1.PlayLinkAnimation(true);
                blurt2.PlayLinkAnimation(true);

                if (PlayerDataService.IsRhymingRound)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyrhyme, 0.25f);
                }
                else if (PlayerDataService.IsAlliterationRound)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwiththesamesound, 0.25f);
                }
                
                blurt1.SetTrigger(BlurtAnimationNames.CATrigger);
                blurt2.SetTrigger(BlurtAnimationNames.CATrigger);
                GameAudioService.Play(Settings.SfxKeys.Blurtscheerinair);

                yield return GameCoroutineService.WaitForSeconds(1f);

            }

            // The right side mirrors the left, looking for pair 1's first entry and guiding it to
            // trigger 3.
            if (!blurt3.BlurtHasExited)
            {
                foreach (IBlurtController blurt in roundBlurts)
                {
                    if (blurt.SoundId == PlayerDataService.CurrentRhymePairs[1][0])
                    {
                        blurt3 = blurt;
                    }
                }

                yield return GameCoroutineService.WaitForSeconds(blurt3.PlayWord(withLink: true));
                yield return GameCoroutineService.WaitForSeconds(1f);
                yield return GameCoroutineService.WaitForSeconds(blurt4.PlayWord(withLink: true));
                yield return GameCoroutineService.WaitForSeconds(1f);

                if (!_rightPairCorrect)
                {
                    yield return WaitUntilSoundDone(voLine, 0.25f);
                    if(PlayerDataService.IsRhymingRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Sotheyrhymebackup, 0.25f);
                    }

                    GameInactivityService.State = InactivityState.WA2Immediate;
                    WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperRight, useFail: false, lightAttractType: LightAttractTypes.Telephone);

                    BlurtDropTarget availableFlippers = WorldController.PinballMachine.GetDropTargetByTriggerNumber(3);
                    WorldController.HelpingHand.TweenFromTo(blurt3.CenterPosition, availableFlippers.transform.parent.position, 2f, false, true);

                    foreach (IBlurtController blurt in roundBlurts)
                    {
                        blurt.SetToAcceptInput(true);
                        blurt.OnlyAllowTapping = true;
                    }

                    blurt3.OnlyAllowTapping = false;
                    blurt3.SetTargets(new BlurtDropTarget[] { availableFlippers });
                    availableFlippers.ColliderType = BlurtDropTarget.ColliderTypes.Big;

                    while (blurt3.CurrentTarget != availableFlippers)
                    {
                        yield return 0f;
                    }

                    GameInactivityService.State = InactivityState.None;
                    // Unlike the left side, which closes only the partner, this closes input on
                    // all gameplay blurts.
                    WorldController.SetGameplayBlurtsToAcceptInput(false);
                    WorldController.PinballMachine.TurnAllAttractsOff();
                    WorldController.HelpingHand.Hide();
                    yield return GameCoroutineService.WaitForSeconds(1f);
                }

                blurt3.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
                blurt4.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);

                blurt3.PlayLinkAnimation(true);
                blurt4.PlayLinkAnimation(true);
                if (PlayerDataService.IsRhymingRound)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyrhyme, 0.25f);
                }
                else if (PlayerDataService.IsAlliterationRound)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwiththesamesound, 0.25f);
                }

                blurt3.SetTrigger(BlurtAnimationNames.CATrigger);
                blurt4.SetTrigger(BlurtAnimationNames.CATrigger);
                GameAudioService.Play(Settings.SfxKeys.Blurtscheerinair);

                // The right pair is renumbered 2/3 after the cheer.
                blurt3.SetInt(BlurtAnimationNames.BlurtPositionInt, 2);
                blurt4.SetInt(BlurtAnimationNames.BlurtPositionInt, 3);

                yield return GameCoroutineService.WaitForSeconds(1f);
            }

            // The first round blurt holding the distractor that is not already on the slime
            // trigger jumps to the slime spot, followed by a 1 s pause. If the distractor is
            // already there, nothing moves.
            foreach(IBlurtController blurt in roundBlurts)
            {
                if(blurt.SoundId == PlayerDataService.CurrentDistractor && blurt.CurrentTarget != WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger))
                {
                    blurt.JumpToSlimeSpot();
                    yield return GameCoroutineService.WaitForSeconds(1f);
                    break;
                }
            }

            // The button is enabled one frame after the prompt and the hand appear.
            GameAudioService.Play(Settings.NarratorVoKeys.Tapthecheckmark);
            WorldController.HelpingHand.Show(WorldController.PinballMachine.DoneButtonLocator.position, true);
            GameInactivityService.State = InactivityState.TapTheCheckMark;
            yield return 0;
            WorldController.PinballMachine.SetButtonEnabled(true);
            DoneButtonLocked = false;
        }

        /// <summary>
        /// Plays a word for a blurt and returns the audio clip length in seconds. The other blurts
        /// stop talking, idle ones turn to face the speaker, and a reset of every face is
        /// scheduled.
        /// </summary>
        public override float PlayBlurtWord(IBlurtController blurt, string word, bool onset)
        {
            // Cancels any pending face reset from an earlier word, so it cannot cut this word's
            // look-at short; the new reset is scheduled under the same tag below.
            GameCoroutineService.KillAll("ST_LookAtKill");
            float clipLength = GameAudioService.PlayImmediately(word).AudioSource.clip.length;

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
            // Only blurts whose layer-1 state is tagged Idle stop their onset and turn; the others
            // keep their current animation.
            foreach (IBlurtController gameplayBlurt in roundBlurts)
            {
                if (gameplayBlurt != blurt)
                {
                    if (gameplayBlurt.IsCurrentTag(BlurtAnimationNames.IdleTag, 1))
                    {
                        gameplayBlurt.KillOnset();
                        gameplayBlurt.LookAt(blurt.Transform);
                    }
                }
            }

            // Faces reset after the full clip for an onset, or after a fixed 1.25 s otherwise.
            GameCoroutineService.Run(this.KillLookAtAfterDelay(onset ? clipLength : 1.25f), "ST_LookAtKill");

            return clipLength;
        }

        /// <summary>
        /// After the delay, every round blurt's face is reset, the speaker's included.
        /// </summary>
        private IEnumerator<float> KillLookAtAfterDelay(float delay)
        {
            yield return GameCoroutineService.WaitForSeconds(delay);
            foreach (IBlurtController gameplayBlurt in roundBlurts)
            {
                gameplayBlurt.ResetFace();
            }
        }

        /// <summary>
        /// Runs under the shared ST_BlurtGroupLookAt tag without waiting, so several calls can be
        /// in flight at once, each with its own delay.
        /// </summary>
        private void MakeAllBlurtsLookAt(Transform toLookAt, float? waitDelay = null, float? killLookAfterSeconds = null, IBlurtController notThisblurt=null)
        {
            GameCoroutineService.Run(MakeAllBlurtsLookAtCoroutine(toLookAt, waitDelay, killLookAfterSeconds, notThisblurt), "ST_BlurtGroupLookAt");
        }

        private void ResetBlurtsLookAt(float? waitDelay = null)
        {
            GameCoroutineService.Run(ResetBlurtsLookAtCoroutine(waitDelay: waitDelay), "ST_BlurtGroupLookAt");
        }

         /// <summary>
         /// A null waitDelay makes the blurts look at once, and a null killLookAfterSeconds leaves
         /// the look in place. notThisblurt is skipped in both loops; when it is null, every round
         /// blurt is included.
         /// </summary>
         protected override IEnumerator<float> MakeAllBlurtsLookAtCoroutine(Transform toLookAt, float? waitDelay = null, float? killLookAfterSeconds = null, IBlurtController notThisblurt = null)
        {
            if (waitDelay != null)
            {
                yield return GameCoroutineService.WaitForSeconds((float)waitDelay);
            }

            foreach (IBlurtController gameplayBlurt in roundBlurts)
            {
                if (gameplayBlurt != notThisblurt)
                {
                    gameplayBlurt.LookAt(toLookAt);
                }
            }

            if (killLookAfterSeconds != null)
            {
                yield return GameCoroutineService.WaitForSeconds((float)killLookAfterSeconds);

                foreach (IBlurtController gameplayBlurt in roundBlurts)
                {
                    if (gameplayBlurt != notThisblurt)
                    {
                        gameplayBlurt.ResetFace();
                    }
                }
            }
        }

        /// <summary>
        /// Optionally waits, then resets every round blurt's face.
        /// </summary>
        protected override IEnumerator<float> ResetBlurtsLookAtCoroutine(float? waitDelay = null)
        {
            if (waitDelay != null)
            {
                yield return GameCoroutineService.WaitForSeconds((float)waitDelay);
            }

            foreach (IBlurtController gameplayBlurt in roundBlurts)
            {
                gameplayBlurt.ResetFace();
            }
        }

        /// <summary>
        /// Stops every round blurt except the one given; passing null stops them all.
        /// </summary>
        protected override void MakeOtherBlurtsStopSpeaking(IBlurtController exceptThisBlurt)
        {
            foreach (IBlurtController blurt in roundBlurts)
            {
                if (blurt != exceptThisBlurt)
                {
                    blurt.StopSpeaking();
                }
            }
        }
    }
}
