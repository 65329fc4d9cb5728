/*
 * Runs level two's rounds of the pinball word game. Each round takes three blurts from the shared
 * pool, carries them through the machine door into the launch tube, and gives them two matching
 * words plus one distractor. The player drags them onto flipper triggers and the slime seat. The
 * intro coroutines set up the round. The WA and inactivity methods return promise chains of
 * escalating hints. CorrectAnswerSequence records the result, plays the first-try celebration, the
 * hinted recap or the bonus sequence, and then starts the outro or the next round. The field
 * roundBlurts holds the round's blurts and is read by every look-at, speaking and cleanup helper.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using CYDAVIK.Mastery.Reading.SlimeTime.GameData;
using CYDAVIK.Mastery.Reading.SlimeTime.Inactivity;
using CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Gameplay
{
    /// <summary>
    /// Level-two version of the base controller's hooks: the intro, the hint tiers and the end of
    /// round are overridden here for a layout with two flipper triggers, three shelves and one
    /// slime seat.
    /// </summary>
    internal class LevelTwoGameplayController : SlimeTimeGameplayControllerBase
    {
        /// <summary>
        /// The three blurts in play this round, where index i belongs to shelf i + 1 and animator
        /// position i. RoundIntroSequence replaces the array each round and destroys the previous
        /// three first.
        /// </summary>
        private IBlurtController[] roundBlurts;
        
        /// <summary>
        /// Carries a new set of blurts from the door to the launch tube, then hands control to the
        /// lever. Each step that depends on an animation polls an animator tag, so the order of
        /// animation triggers here matters.
        /// </summary>
        protected override IEnumerator<float> RoundIntroSequence()
        {
            WorldController.PinballMachine.SetBool(PinballMachineAnimationNames.Sun_Out_Flag, false);

            // The bonus sequence is started alongside this one and is not awaited, so the intro
            // below continues in parallel.
            if (PlayerDataService.IsBonusRound)
            {
                GameCoroutineService.Run(StartBonusSequence(), Settings.CoreGameCoroutineTag);
            }
            
            // The group index is advanced before it is used, which moves every round to the next
            // three pool entries. For example, if it becomes 2, the blurts come from pool indices
            // 6, 7 and 8, so the pool needs at least 3 × (index + 1) entries.
            BlurtGroupIndex++;
            
            // Both lists are cleared so that the previous round's pair is not relaunched to the
            // chime and no stale blurt is counted as still in the tube.
            WorldController.ChainedBlurts.Clear();
            _blurtsInTube.Clear();

            // Round 0 gets no "keep going" line. It gets background music near the end of this
            // method instead.
            if (PlayerDataService.CurrentRoundIndex != 0)
                GameAudioService.Play(Settings.NarratorVoKeys.Keepgoing);
            
            WorldController.SetMainCameraZoomedIn(false);
            
            // Waits half a second before touching the previous blurts.
            yield return GameCoroutineService.WaitForSeconds(0.5f);

            //Checking if there is a left over blurt still inside the launch tube.
            if (roundBlurts != null)
            {
                // Each leftover blurt is first released from its drop target and then destroyed,
                // so that no shelf or trigger keeps it as its blurt in use.
                foreach (var blurt in roundBlurts)
                {
                    if (blurt.CurrentTarget != null)
                    {
                        blurt.CurrentTarget.RemoveBlurt();
                    }
                    blurt.Destroy();
                }
            }
            // The pool is read in consecutive triples, so roundBlurts[0..2] are pool entries 3n,
            // 3n+1 and 3n+2.
            roundBlurts = new [] {
                WorldController.GamePlayBlurts[BlurtGroupIndex * 3],
                WorldController.GamePlayBlurts[BlurtGroupIndex * 3 + 1],
                WorldController.GamePlayBlurts[BlurtGroupIndex * 3 + 2]
            };

            var i = 0;
            // Each blurt is shown and snapped onto door locator i + 1, with zeroed local position
            // and rotation so it sits exactly on the locator. Its animator gets position i and a
            // count of 3. Shelf i + 1 becomes its home locator and home drop zone, which is where
            // JumpToHomeLocator later sends it.
            foreach (var blurt in roundBlurts)
            {
                blurt.SetBlurtHidden(false);
                blurt.SetParent(WorldController.PinballMachine.GetBlurtDoorLocator(i + 1));
                blurt.Transform.localPosition = Vector3.zero;
                blurt.Transform.localRotation = Quaternion.identity;
                blurt.SetInt(BlurtAnimationNames.BlurtPositionInt, i);
                blurt.SetInt(BlurtAnimationNames.BlurtCountInt, 3);
                blurt.HomeLocator = WorldController.PinballMachine.GetBlurtShelfLocator(i+1);
                blurt.HomeDropZone = WorldController.PinballMachine.GetDropTargetByShelfNumber(i + 1);
                i++;
            }
            
            // The door's animator layer name is resolved after the open trigger, so the loop below
            // can test that layer's current tag.
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_FullOpen);
            GameAudioService.Play(Settings.SfxKeys.Swiveldoor);
            
            var doorLayerName = WorldController.PinballMachine.GetPinballMachineAnimString(PinballMachineAnimationNames.DoorLayerName);
            
            // Polls once per yield until the door layer reaches its fully-open tag. Moving the
            // blurts before then would start them from a half-open door.
            while (!WorldController.PinballMachine.IsCurrentTag(PinballMachineAnimationNames.DoorFullOpenTag, doorLayerName))
            {
                yield return 0;
            }

            // The blurts are re-parented to the world root before the tube trigger fires, so the
            // door animation no longer moves them. They are also recorded as being in the tube.
            foreach (var blurt in roundBlurts)
            {
                blurt.SetParent(WorldController.WorldControllerTransform);
                blurt.SetTrigger(BlurtAnimationNames.ToLaunchTubeTrigger);
                _blurtsInTube.Add(blurt);
            }

            // Two movement sound coroutines run under the core tag, one started before the camera
            // moves to the launch view and one after. Neither is awaited.
            GameCoroutineService.Run(BlurtMovementSFX(0.25f, 1, 3, 0.25f), Settings.CoreGameCoroutineTag);
            WorldController.CameraToLaunch();
            GameCoroutineService.Run(BlurtMovementSFX(1.0f, 12, 2, 0.4f), Settings.CoreGameCoroutineTag);
            
            // Only the third blurt's ready-to-launch tag is checked before the lever is enabled.
            while (!roundBlurts[2].IsCurrentTag(BlurtAnimationNames.ReadyToLaunchTag))
            {
                yield return 0;
            }
            
            // The idle stack sounds run under their own tag instead of the core tag, so they can
            // be stopped separately.
            GameCoroutineService.Run(BlurtsStackIdleBreakSFX(roundBlurts[2]), "BlurtStackSFX");
            // The lever becomes usable only after this point: the inactivity state points at the
            // knob, the helping hand appears over the lever, and the lock is released.
            GameInactivityService.State = InactivityState.Knob;
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.TubeLightsPlayTrigger);
            WorldController.HelpingHand.Show(WorldController.PinballMachine.LeverTransform.position);
            LeverLocked = false;
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Spring_Pull);

            // Background music starts only on the first round and is not restarted later.
            if (PlayerDataService.CurrentRoundIndex == 0)
            {
                GameAudioService.Play(Settings.SfxKeys.Bgmusic);
            }
            yield return 0;
        }

        /// <summary>
        /// The shared start of a round: the blurts' faces are reset, the sun flag is set
        /// (RoundIntroSequence clears it again), and the tutorial or the round intro is started
        /// without waiting for it. The inactivity state is set to None straight away;
        /// StartRoundIntro sets it to WA0Immediate once the words have been heard.
        /// </summary>
        protected override IEnumerator<float> CommonIntro()
        {
            ResetBlurtsLookAt();
            WorldController.PinballMachine.SetBool(PinballMachineAnimationNames.Sun_Out_Flag, true);
            // A bool switch: true runs the tutorial, and the default branch runs the normal round
            // intro.
            switch (PlayerDataService.IsTutorialRound)
            {
                case true:
                    GameCoroutineService.Run(StartTutorial(), Settings.CoreGameCoroutineTag);
                    break;
                default:
                    GameCoroutineService.Run(StartRoundIntro(), Settings.CoreGameCoroutineTag);
                    break;
            }
            GameInactivityService.State = InactivityState.None;
            yield return 0;
        }

        /// <summary>
        /// Puts the blurts on the shelves and assigns the words, explains the task on round 0, logs
        /// the round start, recites the words, and only then opens the board to drag input.
        /// </summary>
        protected override IEnumerator<float> StartRoundIntro()
        {
            // The anchor word is stored at the point the round starts.
            _lastAnchorWord = PlayerDataService.CurrentAnchorWord;
            
            var i = 0;
            foreach (var blurt in roundBlurts)
            {
                // Shelf k gets roundBlurts[k-1], which matches the home drop zones assigned in
                // RoundIntroSequence.
                WorldController.PinballMachine.GetDropTargetByShelfNumber(i + 1).AddBlurt(blurt, false, true, false);
                i++;
            }
            
            // The three slots are shuffled so the shelf holding the distractor varies. For
            // example, an order of [2, 0, 1] gives roundBlurts[2] the first pair word,
            // roundBlurts[0] the second pair word and roundBlurts[1] the distractor. Only the
            // first entry of CurrentRhymePairs is used.
            List<int> blurtPositionsInOrder = new List<int>();
            blurtPositionsInOrder.Add(0); blurtPositionsInOrder.Add(1); blurtPositionsInOrder.Add(2);
            
            blurtPositionsInOrder.Shuffle();
            
            roundBlurts[blurtPositionsInOrder[0]].SetBlurtWord(PlayerDataService.CurrentRhymePairs[0][0]);
            
            roundBlurts[blurtPositionsInOrder[1]].SetBlurtWord(PlayerDataService.CurrentRhymePairs[0][1]);
            
            roundBlurts[blurtPositionsInOrder[2]].SetBlurtWord(PlayerDataService.CurrentDistractor);

            // The spoken instructions play only on the first round. Each attract light's start
            // delay matches the delay of a look-at call, so the blurts turn toward the left
            // flipper and then the slime seat as each lights up. Each look lasts one second.
            if (PlayerDataService.CurrentRoundIndex == 0)
            {
                if (PlayerDataService.IsRhymingRound)
                {
                    WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, 1.5f, null, false, LightAttractTypes.TurnOn);
                    WorldController.PinballMachine.TurnAttractOn(LightAttracts.SlimeSeat, 4f, null, false, LightAttractTypes.TurnOn);
                    MakeAllBlurtsLookAt(WorldController.PinballMachine.GetLeftFlipperTransform, 1.5f, 1f);
                    MakeAllBlurtsLookAt(WorldController.PinballMachine.GetSlimeFlipperTransform, 4.0f, 1f);
                    
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Thistimefindthetwowordsthatrhymeandtheoneyoushouldslime, 0.25f);
                }
                else if (PlayerDataService.IsAlliterationRound)
                {
                    // Same pattern as the rhyming branch but with longer delays (2.5 s and 5.1 s)
                    // and explicit durations, to fit the two-part narration that follows.
                    WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, 2.5f, 2.1f, false, LightAttractTypes.TurnOn);
                        WorldController.PinballMachine.TurnAttractOn(LightAttracts.SlimeSeat, 5.1f, 1.5f, false, LightAttractTypes.TurnOn);
                        MakeAllBlurtsLookAt(WorldController.PinballMachine.GetLeftFlipperTransform, 2.5f, 1f);
                        MakeAllBlurtsLookAt(WorldController.PinballMachine.GetSlimeFlipperTransform, 5.1f, 1f);

                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Thistimefindthetwowordsthatstartwiththesamesound, 0.25f);
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Andthewordyoushouldslime, 0.25f);
                }
            }

            // Each round start gets a new GUID. The round type follows the tutorial flag, the
            // target value is the correct configuration, and the possible choices are the current
            // shelf layout.
            var es = new RoundStartEvent(
                PlayerDataService.IsTutorialRound ? "tutorial_round" : "gameplay_round",
                System.Guid.NewGuid().ToString(),
                PlayerDataService.CurrentRoundIndex);
            es.SetTargetValue(GetCorrectAnswerConfigurationNonBoss());
            es.SetPossibleChoices(WorldController.PinballMachine.GetShelfConfiguration());
            LearningAnalyticsService.AddAnalyticsEvent(es);
            // Marks the start time that CorrectAnswerSequence subtracts to get the round duration.
            // For example, 12.3456 s elapsed becomes 12345 ms there.
            _roundStartTime = Time.time;
          
            // The word recital is awaited in full before any hint state or input is enabled.
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Listen, 0.25f);
            yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnShelfReciteWords(false));
            
            // From here the inactivity service may fire the tier-0 hints, WA0Immediate and
            // WA0InactivitySequence.
            GameInactivityService.State = InactivityState.WA0Immediate;

            // All four trigger colliders and all three shelf colliders are set to Small.
            // WA2Sequence later enlarges a single flipper's collider and then shrinks it back.
            for (int j = 1; j <= 4; j++)
            {
                WorldController.PinballMachine.GetDropTargetByTriggerNumber(j).ColliderType =
                    BlurtDropTarget.ColliderTypes.Small;
            }

            for(int k = 1; k <= 3; k++)
            {
                WorldController.PinballMachine.GetDropTargetByShelfNumber(k).ColliderType =
                    BlurtDropTarget.ColliderTypes.Small;
            }
            
            // Valid drop targets are the two flipper triggers, the three shelves and the slime
            // trigger. Triggers 3 and 4 had their colliders set above but are not drag targets
            // here.
            var targets = new [] { 
               WorldController.PinballMachine.GetDropTargetByTriggerNumber(1),
               WorldController.PinballMachine.GetDropTargetByTriggerNumber(2),
               WorldController.PinballMachine.GetDropTargetByShelfNumber(1),
               WorldController.PinballMachine.GetDropTargetByShelfNumber(2),
               WorldController.PinballMachine.GetDropTargetByShelfNumber(3),
               WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger)
            };

            foreach (var blurt in roundBlurts)
            {
                blurt.SetTargets(targets);
            }

            // Gameplay input is enabled last, after the targets are set, so no drag can begin
            // against an empty target list.
            WorldController.SetGameplayBlurtsToAcceptInput(true);
            UnlockJustGameplayInput();
            yield return 0;
        }

        /// <summary>
        /// Tier-0 hint chosen from the board's state. If more than just the slime seat is still
        /// empty, the left flipper flashes and the pair instruction plays. Otherwise a shelf blurt
        /// wiggles, the slime seat flashes, and the "drag the odd one here" lines play. A round
        /// that is neither rhyming nor alliteration falls through to an already resolved promise.
        /// </summary>
        protected override IPromise WA0InactivitySequence()
        {
            if (!WorldController.PinballMachine.Level2IsOnlySlimeSeatMissing())
            {
                // Each step is given to PromiseUtilities.Sequence as a lambda, in the order it
                // should run.
                if (PlayerDataService.IsRhymingRound)
                    return PromiseUtilities.Sequence(
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, null, 1.25f, false, LightAttractTypes.Telephone),
                        () => PlaySound(Settings.NarratorVoKeys.Dragthetwowordsthatrhymetotheflipper, true));
                if (PlayerDataService.IsAlliterationRound)
                    return PromiseUtilities.Sequence(
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, null, 3.25f, false, LightAttractTypes.Telephone),
                        () => PlaySound(Settings.NarratorVoKeys.Dragthetwowordsthatstartwiththesamesoundtotheflipper, true));
            }
            else
            {
                // The slime-seat delays (2.5 s rhyming, 3.5 s alliteration) differ from those in
                // WA1InactivitySequence (2.5 s and 3 s).
                if (PlayerDataService.IsRhymingRound)
                    return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(0.6f),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.SlimeSeat, 2.5f, null, false, LightAttractTypes.Telephone),
                        () => PlaySound(Settings.NarratorVoKeys.Ifyouthinkthisworddoesntrhymedragithere, true)
                    );
                if (PlayerDataService.IsAlliterationRound)
                    return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(0.6f),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.SlimeSeat, 3.5f, null, false, LightAttractTypes.Telephone),
                        () => PlaySound(Settings.NarratorVoKeys.Ifyouthinkthiswordstartswithadifferentsound, true),
                        () => PlaySound(Settings.NarratorVoKeys.Dragithere, true)
                    );
            }
            
            return Promise.Resolved();
        }

        /// <summary>
        /// Tier-1 immediate hint: the blurts on shelves 1, 2 and 3 are tapped in turn, 2.5 s apart,
        /// for 7.5 s of waits in total. Then the flipper flashes and the pair instruction plays.
        /// The two round types differ only in that final line.
        /// </summary>
        protected override IPromise WA1Immediate()
        {
            if (PlayerDataService.IsRhymingRound)
            {
                return PromiseUtilities.Sequence(
                    () => WorldController.PinballMachine.TapBlurtOnDropTarget(WorldController.PinballMachine.GetDropTargetByShelfNumber(1)),
                    () => WaitForSecondsPromise(2.5f),
                    () => WorldController.PinballMachine.TapBlurtOnDropTarget(WorldController.PinballMachine.GetDropTargetByShelfNumber(2)),
                    () => WaitForSecondsPromise(2.5f),
                    () => WorldController.PinballMachine.TapBlurtOnDropTarget(WorldController.PinballMachine.GetDropTargetByShelfNumber(3)),
                    () => WaitForSecondsPromise(2.5f),
                    () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, null, null, false, LightAttractTypes.Telephone),
                    () => PlaySound(Settings.NarratorVoKeys.Dragthetwowordsthatrhymetotheflipper, true));
            } 
            if (PlayerDataService.IsAlliterationRound)
           {
               return PromiseUtilities.Sequence(
                () => WorldController.PinballMachine.TapBlurtOnDropTarget(WorldController.PinballMachine.GetDropTargetByShelfNumber(1)),
                   () => WaitForSecondsPromise(2.5f),
                   () => WorldController.PinballMachine.TapBlurtOnDropTarget(WorldController.PinballMachine.GetDropTargetByShelfNumber(2)),
                   () => WaitForSecondsPromise(2.5f),
                   () => WorldController.PinballMachine.TapBlurtOnDropTarget(WorldController.PinballMachine.GetDropTargetByShelfNumber(3)),
                   () => WaitForSecondsPromise(2.5f),
                   () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, null, null, false, LightAttractTypes.Telephone),
                   () => PlaySound(Settings.NarratorVoKeys.Dragthetwowordsthatstartwiththesamesoundtotheflipper, true));
           }
            // Neither round type leaves nothing to do, so an already resolved promise is returned.
            return Promise.Resolved();
        }

        /// <summary>
        /// Same branching as WA0InactivitySequence, but the flipper attract is given no delay or
        /// duration, and the alliteration slime-seat delay is 3 s instead of 3.5 s.
        /// </summary>
        protected override IPromise WA1InactivitySequence()
        {
            if (!WorldController.PinballMachine.Level2IsOnlySlimeSeatMissing())
            {
                if (PlayerDataService.IsRhymingRound)
                    return PromiseUtilities.Sequence(
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, null, null, false, LightAttractTypes.Telephone),
                        () => PlaySound(Settings.NarratorVoKeys.Dragthetwowordsthatrhymetotheflipper, true));
                if (PlayerDataService.IsAlliterationRound)
                    return PromiseUtilities.Sequence(
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, null, null, false, LightAttractTypes.Telephone),
                        () => PlaySound(Settings.NarratorVoKeys.Dragthetwowordsthatstartwiththesamesoundtotheflipper, true));
            }
            else
            {
                if (PlayerDataService.IsRhymingRound)
                    return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(0.6f),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.SlimeSeat, 2.5f, null, false, LightAttractTypes.Telephone),
                        () => PlaySound(Settings.NarratorVoKeys.Ifyouthinkthisworddoesntrhymedragithere, true)
                        );
                if (PlayerDataService.IsAlliterationRound)
                    return PromiseUtilities.Sequence(
                        () => ShelfBlurtWigglePromise(0.6f),
                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.SlimeSeat, 3f, null, false, LightAttractTypes.Telephone),
                        () => PlaySound(Settings.NarratorVoKeys.Ifyouthinkthiswordstartswithadifferentsound, true),
                        () => PlaySound(Settings.NarratorVoKeys.Dragithere, true)
                    );
            }
            
            return Promise.Resolved();
        }

        /// <summary>
        /// Tier-2 hints, idle and immediate, both play only the single "drag this word here" line.
        /// The helping hand tween in WA2Sequence shows which word is meant.
        /// </summary>
        protected override IPromise WA2InactivitySequence()
        {
            return PromiseUtilities.Sequence(
                       () => PlaySound(Settings.NarratorVoKeys.Dragthiswordhere, true)
                       );
        }

        protected override IPromise WA2Immediate()
        {
           return PromiseUtilities.Sequence(
               () => PlaySound(Settings.NarratorVoKeys.Dragthiswordhere, true)
           );
        }

        /// <summary>
        /// Stops the check-mark prompt that WA2Sequence starts, and returns the inactivity service
        /// to the tier-1 idle state.
        /// </summary>
        protected override void WA1Reset()
        {
            GameAudioService.Stop(Settings.NarratorVoKeys.Tapthecheckmark);
            GameInactivityService.State = InactivityState.WA1Idle;
        }

        /// <summary>
        /// Ends a solved round. The answer is scored, and the blurts on triggers 1 and 2 become the
        /// chained pair with an animator count of 2. The matching end sequence is run and awaited:
        /// the chime-and-slime celebration for a first try (WALevel 0), the no-points recap after
        /// hints, or the bonus sequence in a bonus round. Afterwards a RoundEndEvent is logged,
        /// then either the outro or the next round starts.
        /// </summary>
        protected override IEnumerator<float> CorrectAnswerSequence()
        {
            var data = new SlimeTimeAttemptDataPayload() { AttemptedSet = GetCorrectAnswerConfigurationNonBoss() };
            ScoreService.AddAnswered(data);
            
            var blurt1 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
            var blurt2 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).GetBlurtInUse();
            
            // ChainedBlurts is the list LaunchBlurtsToChime iterates. RoundIntroSequence clears
            // it, so it holds only this round's pair.
            WorldController.ChainedBlurts.Add(blurt1);
            WorldController.ChainedBlurts.Add(blurt2);
            
            blurt1.SetInt(BlurtAnimationNames.BlurtCountInt, 2);
            blurt2.SetInt(BlurtAnimationNames.BlurtCountInt, 2);

            // The bonus check comes first, so a bonus round always takes the bonus sequence
            // whatever the WALevel.
            if (!PlayerDataService.IsBonusRound)
            {
                if (WALevel == 0)
                {
                    yield return GameCoroutineService.WaitUntilDone(
                        GameCoroutineService
                            .Run(RoundEndChimeAndSlimeSequence(), Settings.CoreGameCoroutineTag));
                }
                else
                {
                    yield return GameCoroutineService.WaitUntilDone(
    GameCoroutineService.Run(RoundEndNoPoints(), Settings.CoreGameCoroutineTag));
                }
            }
            else
            {
                yield return GameCoroutineService.WaitUntilDone(
                    GameCoroutineService
                        .Run(CorrectAnswerBonusSequence(), Settings.CoreGameCoroutineTag));
            }
            
            // Duration is in milliseconds, score is 1 only for WALevel 0, scaffolding is any
            // WALevel of 1 or more, and attempts is WALevel + 1. For example, WALevel 2 logs score
            // 0, scaffolding true and 3 attempts. The type here is always "gameplay_round".
            var roundEndEvent = new RoundEndEvent(
                (long)((Time.time - _roundStartTime) * 1000),
                WALevel == 0 ? 1 : 0,
                "gameplay_round",
                System.Guid.NewGuid().ToString(),
                PlayerDataService.CurrentRoundIndex);
            roundEndEvent.SetUsedScaffolding(WALevel >= 1);
            roundEndEvent.SetAttempts(WALevel+1);
            LearningAnalyticsService.AddAnalyticsEvent(roundEndEvent);
            
            ScoreService.PopulateEndActivityRoundData();
            
            // When the sun rays are at their maximum the level outro runs under its own tag.
            // Otherwise the trigger index advances and the next round is requested.
            if (WorldController.PinballMachine.SunRaysAtMax())
            {
                GameCoroutineService.Run(LevelOutroSequence(true), "ST_Outro");
            }
            else
            {
                _triggerIndex++;
                TryStartNextRound();
                yield return 0;
            }
        }

        /// <summary>
        /// Recap after a hinted answer, with no chime. The pair's words are recited, the narrator
        /// explains why they match and why the slimed word does not, the slimed blurt is flipped
        /// off, and the pair exits through the half-open door.
        /// </summary>
        protected override IEnumerator<float> RoundEndNoPoints()
        {
            var blurt1 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
            var blurt2 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).GetBlurtInUse();

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Listen, 0.25f);
            
            WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, null, null, true, LightAttractTypes.TurnOn);
            
            yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnTriggerReciteWords(false));
            
            WorldController.PinballMachine.TurnAttractOff(LightAttracts.FlipperLeft);
            
            // Positions 0 and 1 are set before UpdateBlurtAnimatorLinkPositions, so the linked
            // animation uses this left-to-right order.
            blurt1.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
            blurt2.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);
            UpdateBlurtAnimatorLinkPositions();
            
            if (PlayerDataService.IsRhymingRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyrhyme, 0.25f);
                
                blurt1.SetTrigger(BlurtAnimationNames.CATrigger);
                blurt2.SetTrigger(BlurtAnimationNames.CATrigger);
                GameAudioService.Play(Settings.SfxKeys.Blurtscheerinair);
                
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.And, 0.25f);
                
                // The slimed word is recited between the linking lines, as in "… and <word> does
                // not rhyme".
                yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtOnDunkReciteWord(false));
                
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Doesnotrhyme, 0.25f);
                
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Findthewordsthatrhymetheveryfirsttime, 0.25f);
            }
            else if (PlayerDataService.IsAlliterationRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwiththesamesoundfast, 0.25f);

                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.But, 0.25f);

                yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtOnDunkReciteWord(false));
                
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Startswithadifferentsound, 0.25f);

                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Findthewordsthatstartwiththesamesoundtheveryfirsttime, 0.25f);
            }

            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_HalfOpen);
            GameAudioService.Play(Settings.SfxKeys.Swiveldoor);

            // The blurt is read from the Dunk target and is skipped when that target is empty.
            // When present, it is released from its target before the flip-off, then hidden 0.45 s
            // later once it has flown out.
            var blurtOnSlime = WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.Dunk).GetBlurtInUse();

            if (blurtOnSlime != null)
            {
            
                blurtOnSlime.CurrentTarget.RemoveBlurt();
                WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Dunk_Flip_Up);
                blurtOnSlime.SetTrigger(BlurtAnimationNames.WA_Exit_Trigger);
                GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
                GameAudioService.Play(Settings.SfxKeys.Slimeblurtflyoffwa);
                
                yield return GameCoroutineService.WaitForSeconds(0.45f);
                blurtOnSlime.SetBlurtHidden(true);
                WorldController.SetMainCameraZoomedIn(false);
            }

            // The pair's exit is given 4.5 s before the door closes. The exit sound coroutine
            // starts alongside it and is not awaited.
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.LeftLever2ResetTrigger);
            GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
            blurt1.SetTrigger(BlurtAnimationNames.ExitTrigger);
            blurt2.SetTrigger(BlurtAnimationNames.ExitTrigger);

            GameCoroutineService.Run(BlurtMovementSFX(3.25f, 7, 2, 0.25f), "ST_BlurtMovementSFX");
            
            yield return GameCoroutineService.WaitForSeconds(4.5f);
            
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_Close);
            GameAudioService.Play(Settings.SfxKeys.Swiveldoor);
            yield return 0;
        }

        /// <summary>
        /// Celebration for a first-try answer. The pair's words are recited and the slimed blurt
        /// turns to face them. After the cheer and the chime the pair drops to the floor. The
        /// slimed blurt's dunk is then driven stage by stage: each loop waits for the blurt's
        /// animator to reach the next tag and fires the matching machine trigger, puddle or sound.
        /// </summary>
        private IEnumerator<float> RoundEndChimeAndSlimeSequence()
        {
            yield return GameCoroutineService.WaitForSeconds(1f);
            
            yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnTriggerReciteWords(false));
            
            // All three blurts are read from their targets after the recital. The two trigger
            // blurts are then assumed present for the rest of the sequence.
            var blurtOnSlime = WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.Dunk).GetBlurtInUse();
            var blurt1 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
            var blurt2 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).GetBlurtInUse();
            
            blurtOnSlime.LookAt(blurt1.FaceTransform);

            // Order 0 and 1 is set before linking, then flipped to 1 and 0 inside
            // LaunchBlurtsToChime.
            blurt1.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
            blurt2.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);
            UpdateBlurtAnimatorLinkPositions();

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

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Timeforachime, 0.25f);
            yield return GameCoroutineService.WaitUntilDone(LaunchBlurtsToChime());
            
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.LeftLever2ResetTrigger);
            
            GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);

            // Positions are set back to 0 and 1 after the chime, undoing the swap made in
            // LaunchBlurtsToChime before the floor exit.
            blurt1.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
            blurt2.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);

            blurt1.SetTrigger(BlurtAnimationNames.ExitToFloorTrigger);
            blurt2.SetTrigger(BlurtAnimationNames.ExitToFloorTrigger);

            WorldController.CameraSetSlimePan(true);

            // In rhyming rounds the "and slime" line starts without waiting. In alliteration
            // rounds "and" plays to the end before the second line starts.
            if (PlayerDataService.IsRhymingRound)
            {
                GameAudioService.Play(Settings.NarratorVoKeys.Andslime);
            }
            else if (PlayerDataService.IsAlliterationRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.And, 0.25f);
                GameAudioService.Play(Settings.NarratorVoKeys.Slipperslimetimealt2);
            }

            blurtOnSlime.ResetFace();

            // The blurt is released from its target before the dunk trigger, so the slime target
            // no longer counts it as in use.
            if (blurtOnSlime != null)
            {
                blurtOnSlime.CurrentTarget.RemoveBlurt();
                blurtOnSlime.SetTrigger(BlurtAnimationNames.DunkTrigger);

                // Falling start: the flipper sound, the gasp and the shelf drop fire together.
                while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.StartFallingTag))
                {
                    yield return 0;
                }
                
                GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
                GameAudioService.Play(Settings.SfxKeys.Blurtgasp);
                WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.DunkShelf_Down);

                while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.HitPoolTag))
                {
                    yield return 0;
                }

                // Pool hit: slime bits appear and the shelf rises. The reaction sounds are
                // scheduled 1, 2.35, 2.75 and 3.15 s after this point.
                blurtOnSlime.EnableSlimeBits(true);
                PlaySound(Settings.SfxKeys.Slimedrop, false);
                WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.DunkShelf_Up);
                WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Pool_Shake);
                WorldController.PinballMachine.PlayDunkSplashFX();

                GameCoroutineService.Run(BlurtMovementSFX(4.0f, 5, 1, 0.25f), "ST_BlurtMovementSFX");
                PlayDelayedSound(Settings.SfxKeys.Blurtreaction, 1f);
                PlayDelayedSound(Settings.SfxKeys.Blurtmovement, 2.35f);
                PlayDelayedSound(Settings.SfxKeys.Blurtmovement, 2.75f);
                PlayDelayedSound(Settings.SfxKeys.Blurtshake, 3.15f);

                while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.SlimeExitingTag))
                {
                    yield return 0;
                }

                // The door opens and the pair leaves from the floor while the slimed blurt is
                // still exiting the pool.
                WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_HalfOpen);
                GameAudioService.Play(Settings.SfxKeys.Swiveldoor);

                blurt1.SetTrigger(BlurtAnimationNames.ExitFromFloorTrigger);
                blurt2.SetTrigger(BlurtAnimationNames.ExitFromFloorTrigger);
                GameCoroutineService.Run(BlurtMovementSFX(0, 12, 2, 0.25f), "ST_BlurtMovementSFX");

                // Puddle 1 is turned on at the puddle tag and set playing at the later puddle-play
                // tag. Between those two, the shake particles replace the slime bits.
                while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.SlimePuddle1Tag))
                {
                    yield return 0;
                }

                WorldController.PinballMachine.SetPuddleTrigger(PuddleAnimationNames.OnTrigger, 1);

                while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.SlimeParticlesTag))
                {
                    yield return 0;
                }
                blurtOnSlime.EnableShakeParticles(true);
                blurtOnSlime.EnableSlimeBits(false);

                while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.PuddlePlayTag))
                {
                    yield return 0;
                }

                WorldController.PinballMachine.SetPuddleTrigger(PuddleAnimationNames.PlayTrigger, 1);

                while (!blurtOnSlime.IsCurrentTag(BlurtAnimationNames.SlimeFinishedTag))
                {
                    yield return 0;
                }

                // The slimed blurt is hidden only once its animator reaches the finished tag.
                blurtOnSlime.SetBlurtHidden(true);
            }

            WorldController.CameraSetSlimePan(false);
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_Close);
            GameAudioService.Play(Settings.SfxKeys.Swiveldoor);

            // The round's congratulation line is awaited, so CorrectAnswerSequence waits for it
            // before logging the end event.
            yield return WaitUntilSoundDone(GetNarratorCongratsAudio(), 0.25f);
        }
        
        /// <summary>
        /// Launches the chained pair at the chime and adds one sun ray. The shelf slides in and the
        /// left lever flips. Every chained blurt runs its own WaitForBlurtToFinishChiming in
        /// parallel, and this coroutine follows trigger-1's blurt through the chime and back to
        /// idle.
        /// </summary>
        private IEnumerator<float> LaunchBlurtsToChime()
        {
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Shelf_In);
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.ShadowInTrigger);
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.LeftLever2Flip);
            WorldController.SetCameraChimePan(true);
            
            GameAudioService.Play(Settings.SfxKeys.Slimetimeflipperlift);
            GameAudioService.Play(Settings.SfxKeys.Blurtsholdhands2);

            var blurt1 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
            var blurt2 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).GetBlurtInUse();

            // The pair swaps to positions 1 and 0 for the launch animation.
            // WaitForBlurtToFinishChiming restores them afterwards.
            blurt1.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);
            blurt2.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);

            // Unity's integer Random.Range excludes its upper bound, so this is 0 or 1, and both
            // blurts get the same value.
            var alsoLaunch = Random.Range(0, 2);
            

            foreach (var blurt in WorldController.ChainedBlurts)
            {
                blurt.SetInt(BlurtAnimationNames.ChimeLaunchInt, alsoLaunch);
                GameCoroutineService.Run(WaitForBlurtToFinishChiming(blurt), Settings.CoreGameCoroutineTag);
            }

            // The ding, the sun hit and the sunbeam sound fire when trigger-1's blurt reaches the
            // chime tag.
            while (!blurt1.IsCurrentTag(BlurtAnimationNames.ChimeTag))
            {
                yield return 0;
            }

            GameAudioService.Play(Settings.SfxKeys.Slimetimechimehitding);
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Sun_Hit);
            
            // The sunbeam key is formatted with the ray total halved plus one, read before
            // AddSunRay runs. With integer division, totals of 4 or 5 both give 3.
            GameAudioService
            .Play(
                string.Format(
                    Settings.SfxKeys.Sunbeamformat, 
                    WorldController.PinballMachine.GetTotalSunrays / 2 + 1
                    )
                );

            // The ray is fully added before waiting for trigger-1's blurt to return to idle and
            // sliding the shelf out.
            yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.AddSunRay());

            while (!blurt1.IsCurrentTag(BlurtAnimationNames.IdleTag))
            {
                yield return 0;
            }
            
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Shelf_Out);
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.ShadowOutTrigger);
        }

        /// <summary>
        /// Fires one blurt's chime launch and waits for its end tag. It then restores the blurt's
        /// position: 0 if it is still trigger 1's blurt, 1 otherwise. The blurt is then sent back
        /// to idle.
        /// </summary>
        private IEnumerator<float> WaitForBlurtToFinishChiming(IBlurtController blurt)
        {
            blurt.SetTrigger(BlurtAnimationNames.ChimeLaunchTrigger);

            while (!blurt.IsCurrentTag(BlurtAnimationNames.EndChimeTag))
            {
                yield return 0;
            }
            
            if (blurt == WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse())
            {
                blurt.SetInt(BlurtAnimationNames.BlurtPositionInt, 0);
            }
            else
            {
                blurt.SetInt(BlurtAnimationNames.BlurtPositionInt, 1);
            }
            
            blurt.SetTrigger(BlurtAnimationNames.ResetToIdleTrigger);
        }

        /// <summary>
        /// Tier-0 immediate hint: always the flipper hint, with no check of the slime seat. The
        /// alliteration attract lasts 3.25 s against 1.25 s for rhyming.
        /// </summary>
        protected override IPromise WA0Immediate()
        {
            if (PlayerDataService.IsRhymingRound)
                return PromiseUtilities.Sequence(
                    () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, null, 1.25f, false, LightAttractTypes.Telephone),
                    () => PlaySound(Settings.NarratorVoKeys.Dragthetwowordsthatrhymetotheflipper, true));
            if (PlayerDataService.IsAlliterationRound)
                return PromiseUtilities.Sequence(
                    () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, null, 3.25f, false, LightAttractTypes.Telephone),
                    () => PlaySound(Settings.NarratorVoKeys.Dragthetwowordsthatstartwiththesamesoundtotheflipper, true));
            
            return Promise.Resolved();
        }

        
        
        /// <summary>
        /// Tier-1 feedback after a wrong pair. The pair's words are recited, the narrator says why
        /// they differ, and the two blurts spring apart and then return home with the slime-seat
        /// blurt. Retry input and the done button are then enabled.
        /// </summary>
        protected override IEnumerator<float> WA1Sequence()
        {
            // The analytics name is "WAF_" followed by the chosen line's key.
            var voLine = PlayerDataService.IsRhymingRound ? Settings.NarratorVoKeys.Theseendwithdifferentsounds :
                Settings.NarratorVoKeys.Thesewordsstartwithdifferentsoundsemphasized;
            
            var af = new FeedbackEvent($"WAF_{voLine}", WALevel);
            LearningAnalyticsService.AddAnalyticsEvent(af);
            
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Listen, 0.25f);
            WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, null, null, true, LightAttractTypes.TurnOn);
            yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnTriggerReciteWords(true));
            
            yield return WaitUntilSoundDone(voLine, 0.25f);

            if (PlayerDataService.IsRhymingRound)
            {
                // Only rhyming rounds add the "so they don't rhyme" conclusion.
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Sotheydontrhyme, 0.25f);
            }
            
            var blurt1 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
            var blurt2 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).GetBlurtInUse();
            
            blurt1.SetTrigger(BlurtAnimationNames.WATrigger);
            blurt2.SetTrigger(BlurtAnimationNames.WATrigger);

            // DOTween moves the two blurts apart horizontally by BlurtSeparateAmount over 0.25 s,
            // trigger-1 to the left and trigger-2 to the right.
            blurt1.Transform.DOMove(blurt1.Transform.position + Vector3.left * BlurtSeparateAmount, 0.25f);
            blurt2.Transform.DOMove(blurt2.Transform.position + Vector3.right * BlurtSeparateAmount, 0.25f);
            
            GameAudioService.Play(Settings.SfxKeys.Blurtchorusemotegasp);
            yield return GameCoroutineService.WaitForSeconds(1.5f);

            WorldController.PinballMachine.TurnAttractOff(LightAttracts.FlipperLeft);
            
            // Both trigger blurts and the slime-trigger blurt are sent home, which empties the two
            // flippers and the slime trigger for a new attempt.
            blurt1.JumpToHomeLocator();
            blurt2.JumpToHomeLocator();
            WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse().JumpToHomeLocator();
            
            
            yield return GameCoroutineService.WaitForSeconds(1f);

            // Input, the tier-1 hint state and the done button are enabled only after the blurts
            // have had a second to land home.
            GameInactivityService.State = InactivityState.WA1Immediate;
            WorldController.SetGameplayBlurtsToAcceptInput(true);
            DoneButtonLocked = false;
        }

        
        /// <summary>
        /// Tier-2 walkthrough. The non-matching blurt is pulled off its flipper, the pair's and the
        /// seat's words are recited, and the matches cheer. The wrong blurt goes home. The player
        /// may then move only the seat blurt, dragging it to the freed flipper with the helping
        /// hand as a guide. The wrong blurt then takes the slime seat and the check mark is
        /// offered.
        /// </summary>
        protected override IEnumerator<float> WA2Sequence()
        {
            var af = new FeedbackEvent($"WAF_{Settings.NarratorVoKeys.Listen}", WALevel);
            LearningAnalyticsService.AddAnalyticsEvent(af);
            
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Listen, 0.25f);
            
            var nonRhymeBlurt = WorldController.PinballMachine.FindNonRhymeBlurt();
            
            // Keeps the flipper the wrong blurt was on. Removing the blurt from it makes it the
            // one empty flipper for the guided drag below.
            var availableFlipper = nonRhymeBlurt.CurrentTarget;
            
            availableFlipper.RemoveBlurt();

            WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, null, null, true, LightAttractTypes.TurnOn);
            yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtsOnTriggerReciteWords(true));
            
            WorldController.PinballMachine.TurnAttractOff(LightAttracts.FlipperLeft);
            
            WorldController.PinballMachine.TurnAttractOn(LightAttracts.SlimeSeat, null, null, true, LightAttractTypes.TurnOn);
            yield return GameCoroutineService.WaitUntilDone(WorldController.PinballMachine.BlurtOnDunkReciteWord(true));
            
            WorldController.PinballMachine.TurnAttractOff(LightAttracts.SlimeSeat);

            if (PlayerDataService.IsRhymingRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theyendwiththesamesounds, 0.25f);
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Sotheyrhymebackup, 0.25f);
            }
            else if (PlayerDataService.IsAlliterationRound)
            {
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Theystartwiththesamesound, 0.25f);
            }

            // One flipper is now empty, so the remaining pair blurt is on trigger 1 or, failing
            // that, trigger 2.
            var blurt1 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(1).GetBlurtInUse();
            if (blurt1 == null)
            {
                blurt1 = WorldController.PinballMachine.GetDropTargetByTriggerNumber(2).GetBlurtInUse();
            }
            var blurtOnSlime = WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse();
            
            blurt1.SetTrigger(BlurtAnimationNames.CATrigger);
            blurtOnSlime.SetTrigger(BlurtAnimationNames.CATrigger);
            
            // The cheer sound plays to the end before the extra 1.5 s wait.
            yield return WaitUntilSoundDone(Settings.SfxKeys.Blurtscheerinair, 0.25f);
            
            yield return GameCoroutineService.WaitForSeconds(1.5f);

            nonRhymeBlurt.JumpToHomeLocator();
            // The removal is reported to the machine so its answer tracking drops the wrong
            // blurt's sound.
            WorldController.PinballMachine.AnswerChanged(AnswerChangeEvent.EventType.Remove, nonRhymeBlurt.SoundId, true, -1, false);
            
            yield return GameCoroutineService.WaitForSeconds(1f);

            // The seat blurt is read from the Dunk target, which is what the guided drag moves.
            var slimeBlurt = WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.Dunk).GetBlurtInUse();
            
            GameInactivityService.State = InactivityState.WA2Immediate;

            WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, null, null, true, LightAttractTypes.Telephone);
            WorldController.HelpingHand.TweenFromTo(slimeBlurt.CenterPosition, availableFlipper.transform.parent.position, 
                2, false, true);
            
            
            // Every round blurt is set to tap-only, then only the seat blurt regains dragging,
            // with the freed flipper as its one target and a Big collider to make the drop easier.
            foreach (var blurt in roundBlurts){
                blurt.SetToAcceptInput(true);
                blurt.OnlyAllowTapping = true;
            }
            slimeBlurt.OnlyAllowTapping = false;
            slimeBlurt.SetTargets(new [] { availableFlipper });
            availableFlipper.ColliderType = BlurtDropTarget.ColliderTypes.Big;

            // Polls until the seat blurt sits on the freed flipper. No timeout is set here.
            while (slimeBlurt.CurrentTarget != availableFlipper)
            {
                yield return 0;
            }

            GameInactivityService.State = InactivityState.None;            
            WorldController.PinballMachine.TurnAllAttractsOff();

            WorldController.HelpingHand.Hide();
            
            foreach (var blurt in roundBlurts) { blurt.SetToAcceptInput(false); }
            // After the drop, input is switched off and the flipper's collider goes back to Small
            // before the wrong blurt jumps to the slime spot.
            availableFlipper.ColliderType = BlurtDropTarget.ColliderTypes.Small;
            
            yield return GameCoroutineService.WaitForSeconds(1f);
            nonRhymeBlurt.JumpToSlimeSpot();
            yield return GameCoroutineService.WaitForSeconds(1f);

            // The done button is enabled last. The check-mark prompt started here is stopped by
            // WA1Reset.
            GameAudioService.Play(Settings.NarratorVoKeys.Tapthecheckmark);
            WorldController.HelpingHand.Show(WorldController.PinballMachine.DoneButtonLocator.position);

            GameInactivityService.State = InactivityState.TapTheCheckMark;
            WorldController.PinballMachine.SetButtonEnabled();
            DoneButtonLocked = false;
        }
        
        /// <summary>
        /// Plays a word from one blurt and returns the clip length in seconds. The other blurts
        /// stop speaking, and those in idle turn to look at the speaker. A look-at reset is
        /// scheduled for after the clip when onset is true, and after 1.25 s otherwise. Any pending
        /// reset is killed first, so rapid calls leave only the latest one. For example, two words
        /// 0.5 s apart reset faces only after the second.
        /// </summary>
        public override float PlayBlurtWord(IBlurtController blurt, string word, bool onset)
        {
            GameCoroutineService.KillAll("ST_LookAtKill");
            
            var seconds = GameAudioService.PlayImmediately(word).AudioSource.clip.length;
            MakeOtherBlurtsStopSpeaking(blurt);
            if (!onset)
            {
                blurt.PlayExpression(BlurtExpression.PhonemeJump);
            }
            else
            {
                blurt.PlayOnset();
            }

            // The speaker's own face is reset so it does not keep looking at an earlier target
            // while it speaks.
            blurt.ResetFace();
            foreach (var tempBlurt in roundBlurts)
            {
                // Only idle listeners are turned, and their onset animation is cancelled first.
                // Blurts in any other state keep their animation.
                if (tempBlurt != blurt && tempBlurt.IsCurrentTag(BlurtAnimationNames.IdleTag))
                {
                    tempBlurt.KillOnset();
                    tempBlurt.LookAt(blurt.Transform);
                }
            }

            GameCoroutineService.Run(KillLookAtAfterDelay(onset ? seconds : 1.25f), "ST_LookAtKill");
            
            return seconds;
        }

        
        /// <summary>
        /// Resets the faces of every round blurt after the given delay. It runs under
        /// "ST_LookAtKill", so PlayBlurtWord can cancel it.
        /// </summary>
        private IEnumerator<float> KillLookAtAfterDelay(float delay)
        {
            yield return GameCoroutineService.WaitForSeconds(delay);
            foreach (var tempBlurt in roundBlurts)
            {
                tempBlurt.ResetFace();
            }
        }

        /// <summary>
        /// Both helpers run under the shared "ST_BlurtGroupLookAt" tag.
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
        /// Waits the optional delay, turns every round blurt except the excluded one toward the
        /// target, and, if a duration is given, resets those same faces after it. For example,
        /// (leftFlipper, 1.5, 1) starts the look at 1.5 s and ends it at 2.5 s.
        /// </summary>
        protected override IEnumerator<float> MakeAllBlurtsLookAtCoroutine(Transform toLookAt, float? waitDelay = null, float? killLookAfterSeconds = null,
            IBlurtController notThisblurt = null)
        {
           if (waitDelay.HasValue)
           {
               yield return GameCoroutineService.WaitForSeconds(waitDelay.Value);
           }
           
           foreach (var tempBlurt in roundBlurts)
           {
               if (tempBlurt != notThisblurt)
               {
                   tempBlurt.LookAt(toLookAt);
               }
           }

           if (killLookAfterSeconds.HasValue)
           {
               yield return GameCoroutineService.WaitForSeconds(killLookAfterSeconds.Value);
               foreach (var tempBlurt in roundBlurts) {
                   if (tempBlurt != notThisblurt)
                   {
                       tempBlurt.ResetFace();
                   }
               }
           }
        }

        /// <summary>
        /// Optional delay, then resets every round blurt's face, with no exclusion.
        /// </summary>
        protected override IEnumerator<float> ResetBlurtsLookAtCoroutine(float? waitDelay = null)
        {
            if (waitDelay.HasValue)
            {
                yield return GameCoroutineService.WaitForSeconds(waitDelay.Value);
            }

            foreach (var tempBlurt in roundBlurts)
            {
                tempBlurt.ResetFace();
            }
        }

        /// <summary>
        /// Stops every round blurt other than the given one. A null argument matches none of them,
        /// so all of them stop.
        /// </summary>
        protected override void MakeOtherBlurtsStopSpeaking(IBlurtController exceptThisBlurt)
        {
            foreach (var tempBlurt in roundBlurts)
            {
                if (tempBlurt != exceptThisBlurt)
                {
                    tempBlurt.StopSpeaking();
                }
            }
        }
    }
}
