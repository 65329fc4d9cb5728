/*
 * Runs the shared round flow of a pinball-style word game on top of a generic gameplay controller.
 * ResetForLevel wires this controller and SubmitButtonSequenceExecutor into the world controller.
 * The first round plays the level intro, and every round then waits for the lever: TryLever
 * launches the blurts queued in _blurtsInTube, waits for each to land and hands off to the
 * tutorial or round intro supplied by subclasses. Tap and drag handlers move blurts between drop
 * targets and log analytics events. The done button grades the layout and runs either
 * CorrectAnswerSequence or CommonWASequence, which raises WALevel (0 to 2) to choose the WA1 or
 * WA2 feedback. DoneButtonLocked, LeverLocked, WALevel and the inactivity state tie these paths
 * together, and LevelOutroSequence plays the win or loss ending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions;
using CYDAVIK.Mastery.Reading.SlimeTime.Gameplay;
using CYDAVIK.Mastery.Reading.SlimeTime.Inactivity;
using CYDAVIK.Mastery.Reading.SlimeTime.PlayerData;
using CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine;
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.KrakenIoc.Core.V1;
using UnityEngine;
using UnityEngine.Rendering;
using CYDAVIK.Mastery.Reading.SlimeTime.GameData;
using DG.Tweening;
using CYDAVIK.Mastery.Reading.Utilities;
using System.Collections;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Gameplay
{
    /// <summary>
    /// Abstract base for the game's controllers: subclasses supply the abstract WA members and
    /// override the empty virtual sequences, while this class owns input routing, launch, grading,
    /// inactivity wiring and outro.
    /// </summary>
    internal abstract class SlimeTimeGameplayControllerBase : GameplayController<BasicGameplaySettings>
    {
        /// <summary>
        /// Both locks start set, so the done button and lever ignore input until UnlockAllInput,
        /// UnlockJustGameplayInput or StartBonusSequence clears them.
        /// </summary>
        private bool _doneButtonLocked = true;
        private bool _leverLocked = true;
        /// <summary>
        /// Makes GetNarratorCongratsAudio return Greatjob on its first call only; no member of this
        /// class sets it back to false.
        /// </summary>
        private bool _congratsUsedOnce = false;
        protected bool DoneButtonLocked
        {
            get { return _doneButtonLocked; }
            set { _doneButtonLocked = value; }
        }

        protected bool LeverLocked
        {
            get { return _leverLocked; }
            set { _leverLocked = value; }
        }

        protected string _lastAnchorWord = "";
        /// <summary>
        /// Drag start time shared by the lever and blurt drag handlers; a DragEnd event reports
        /// (now - start) in milliseconds, e.g. a start at 3.20 s and an end at 4.05 s logs 850.
        /// </summary>
        private float _dragStartTime = 0f;
        protected int BlurtGroupIndex = -1;
        protected int _triggerIndex = 2;
        private float _currentDelay = 0;
        protected static float BlurtSeparateAmount = 0.005f;
        protected float _roundStartTime = 0;
        private bool _doneButtonPreviousLockState = false;

        /// <summary>
        /// Written by WaitForSecondsPromise as ceil(IdleTime + seconds); PlaySound reports it
        /// instead of the live idle time when useStoredTime is true.
        /// </summary>
        protected long StoredInactivityTime = 0;
        /// <summary>
        /// Landing counter incremented by each WaitForBlurtToLand run; LeverAnimation waits until
        /// it equals _blurtsInTube.Count, then clears both.
        /// </summary>
        protected int _blurtsThatLanded = 0;
        protected List<IBlurtController> _blurtsInTube = new List<IBlurtController>();

        public struct ChimeStruct
        {
            public string[] values;
        }
        public struct SlimeStruct
        {
            public string value;
        }
        /// <summary>
        /// Snapshot of a boss-game layout (two chime word arrays plus the slime word), built both
        /// for the current board and for the correct answer and passed to analytics as an object.
        /// </summary>
        public struct AnswerConfigurationBoss
        {
            public string[] chime_0;
            public string[] chime_1;
            public string slime;
            public AnswerConfigurationBoss(string[] values0, string[] values1, string slimevalue)
            {
                chime_0 = values0;
                chime_1 = values1;
                slime = slimevalue;
            }
        }

        /// <summary>
        /// Single-chime version of the layout snapshot, used in level one and level two games.
        /// </summary>
        public struct AnswerConfigurationNonBoss
        {
            public string[] chime_0;
            public string slime;
            public AnswerConfigurationNonBoss(string[] values0, string slimevalue)
            {
                chime_0 = values0;
                slime = slimevalue;
            }
        }
        #region WrongAnswer
        protected int _targetBlurtIndex = 0;
        /// <summary>
        /// Ranges 0 to 2: IncrementWALevel caps it at 2 and ResetForRound sets it back to 0. It
        /// decides first-response grading, the idle state chosen by SubmitButtonSequenceExecutor
        /// and the branch taken in CommonWASequence.
        /// </summary>
        protected int WALevel = 0;
        public int GetWALevel
        {
            get { return WALevel; }
        }
        public int TriggerIndex
        {
            get { return _triggerIndex; }
        }

        protected int TargetBlurtIndex
        {
            get { return _targetBlurtIndex; }
        }

        /// <summary>
        /// Called by TryKillWA1Feedback only after a running SlimeTimeWA1Sequence coroutine has
        /// actually been killed.
        /// </summary>
        protected abstract void WA1Reset();

        /// <summary>
        /// Called right after a tapped blurt starts its word so that other blurts fall silent.
        /// </summary>
        protected abstract void MakeOtherBlurtsStopSpeaking(IBlurtController exceptThisBlurt);

        protected virtual IEnumerator<float> WrongAnswerSequence()
        {
            return CommonWASequence();
        }

        /// <summary>
        /// These promise-returning sequences are registered with the inactivity service in
        /// SetupInactivityService under the WA0, WA1 and WA2 idle and immediate states.
        /// </summary>
        protected abstract IPromise WA0InactivitySequence();

        protected abstract IPromise WA1InactivitySequence();

        protected abstract IPromise WA0Immediate();

        protected abstract IPromise WA1Immediate();

        protected abstract IPromise WA2Immediate();

        protected abstract IPromise WA2InactivitySequence();

        public abstract float PlayBlurtWord(IBlurtController blurt, string word, bool onset);

        protected abstract IEnumerator<float> MakeAllBlurtsLookAtCoroutine(Transform toLookAt, float? waitDelay = null, float? killLookAfterSeconds = null, IBlurtController notThisblurt = null);

        protected abstract IEnumerator<float> ResetBlurtsLookAtCoroutine(float? waitDelay = null);
        #endregion

        #region Common
        /// <summary>
        /// Runs base setup, then resolves a fresh score service and resets scores and player data
        /// before wiring this controller into the world; the same ScoreService instance is used by
        /// ResetForRound and CommonWASequence afterwards. Returns an already resolved promise.
        /// </summary>
        protected override IPromise ResetForLevel()
        {
            base.ResetForLevel();

            WorldController.Settings = Settings;

            ScoreService = Container.Resolve<IScoreService>();
            ScoreService.ResetForLevel();

            PlayerDataService.ResetForLevel();

            WorldController.SlimeTimeGameplayControllerBase = this;

            // The pinball machine calls this delegate with a kill flag;
            // SubmitButtonSequenceExecutor turns that into an inactivity state.
            WorldController.PinballMachine.DoneButtonActiveFunction = SubmitButtonSequenceExecutor;

            // New lists so no chained or queued blurt from a previous level carries over into
            // LeverAnimation or grading.
            WorldController.ChainedBlurts = new List<IBlurtController>();
            _blurtsInTube = new List<IBlurtController>();

            WorldController.PinballMachine.SetBlurtDropTargetColliders();

            // Every gameplay blurt starts hidden; showing them again is left to the intro
            // sequences.
            foreach (var blurt in WorldController.GamePlayBlurts)
                blurt.SetBlurtHidden(true);

            return Promise.Resolved();
        }

        /// <summary>
        /// Only a 1.25 s pause; callers yield on it to space out the correct-answer feedback.
        /// </summary>
        protected IEnumerator<float> CorrectAnswerBonusSequence()
        {
            yield return GameCoroutineService.WaitForSeconds(1.25f);
        }

        protected void LockAllInput()
        {
            DoneButtonLocked = true;
            LeverLocked = true;

            WorldController.SetGameplayBlurtsToAcceptInput(false);
        }

        protected void UnlockAllInput()
        {
            DoneButtonLocked = false;
            LeverLocked = false;

            WorldController.SetGameplayBlurtsToAcceptInput(true);
        }

        /// <summary>
        /// Clears just the done button lock; the lever stays locked and blurt input is left as it
        /// was.
        /// </summary>
        protected void UnlockJustGameplayInput()
        {
            DoneButtonLocked = false;
        }

        /// <summary>
        /// Sets both locks like LockAllInput but does not stop blurts from accepting drag and tap
        /// input.
        /// </summary>
        protected void LockJustGameplayInput()
        {
            DoneButtonLocked = true;
            LeverLocked = true;
        }
        #endregion

        #region Common Controls

        /// <summary>
        /// Multi-touch presses are ignored. The tap is logged before TryLever runs, with a flag
        /// telling whether the lever was unlocked, so presses on a locked lever are recorded too.
        /// </summary>
        protected override void OnLeverClicked(object sender, ClickableEventArgs args)
        {
            if(Input.touchCount > 1)
            {
                return;
            }
            // analytics

            var leverTouchEvent = new TapInteractionEvent(args.PointerEventData.position, "knob", !LeverLocked);

            LearningAnalyticsService.AddAnalyticsEvent(leverTouchEvent);

            TryLever();
        }

        /// <summary>
        /// A drag Begin counts as pulling the lever, so a tap and a drag reach TryLever the same
        /// way; End only logs the gesture. Multi-touch is ignored for both.
        /// </summary>
        protected override void OnLeverDragged(object sender, DraggableEventArgs args)
        {
            if (Input.touchCount > 1)
            {
                return;
            }
            switch (args.DragType)
            {
                case DraggableEventArgs.EventType.Begin:
                    // analytics

                    var leverTouchEvent = new DragBeginInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), "knob", !LeverLocked);
                    LearningAnalyticsService.AddAnalyticsEvent(leverTouchEvent);
                    _dragStartTime = Time.time;
                    TryLever();

                    break;

                case DraggableEventArgs.EventType.End:
                    // The start point is position minus delta: a position of (500, 300) with a
                    // delta of (120, -40) logs a start of (380, 340), and 0.6 s between Begin and
                    // End logs 600 ms.
                    var dragEndEvent = new DragEndInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), new Vector2(args.DragPosition[0] - args.DragDelta[0], args.DragPosition[1] - args.DragDelta[1]), "knob", (long)((Time.time - _dragStartTime) * 1000f));
                    LearningAnalyticsService.AddAnalyticsEvent(dragEndEvent);
                    break;
            }
        }

        /// <summary>
        /// Sets LeverLocked before anything else, so repeated taps or drags do nothing until input
        /// is unlocked again; the rest stops autoplay, the stack sound loop and the tap prompts,
        /// then starts the launch.
        /// </summary>
        private void TryLever()
        {
            if (LeverLocked)
                return;

            LeverLocked = true;

            GameCoroutineService.KillAll("ST_AutoPlay");

            GameAudioService.Stop(Settings.SfxKeys.Blurtswoahh, false);
            // Kills the self-restarting BlurtsStackIdleBreakSFX loop along with the sound it
            // plays.
            GameCoroutineService.KillAll("BlurtStackSFX");

            WorldController.HelpingHand.Hide();
            GameAudioService.Play(Settings.SfxKeys.ButtonClick);
            GameAudioService.Stop(Settings.NarratorVoKeys.Tapheretogetstarted, false);
            GameAudioService.Stop(Settings.NarratorVoKeys.Taphere, false);

            GameCoroutineService.Run(LeverAnimation(), Settings.CoreGameCoroutineTag);

            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.TubeLightsOffTrigger);

            // Setting the state to None stops inactivity prompts while the launch animation plays.
            GameInactivityService.State = InactivityState.None;
        }


        #endregion

        #region Intro

        private IEnumerator<float> CloseDoor(float delay)
        {
            yield return GameCoroutineService.WaitForSeconds(delay);
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Door_Close);
        }

        /// <summary>
        /// Waits frame by frame until the spring layer reaches the release tag, then starts the
        /// door close 0.25 s later in parallel, moves the camera and launches each queued blurt. It
        /// resumes only once every launched blurt has landed and then continues into CommonIntro.
        /// </summary>
        private IEnumerator<float> LeverAnimation()
        {
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.Spring_Release);

            string springLayerName = WorldController.PinballMachine.GetPinballMachineAnimString(PinballMachineAnimationNames.SpringLayerName);

            while (!WorldController.PinballMachine.IsCurrentTag(PinballMachineAnimationNames.ReleaseTag, springLayerName))
                yield return 0;

            GameCoroutineService.Run(CloseDoor(0.25f), Settings.CoreGameCoroutineTag);

            WorldController.CameraLaunch();

            GameAudioService.Play(Settings.SfxKeys.Slimetimetubelaunch);

            int i = 0;
            foreach (var blurt in _blurtsInTube)
            {
                blurt.SetTrigger(BlurtAnimationNames.LaunchTrigger);
                // Only the first blurt (i == 0) waits for the target hit and triggers the slime
                // effects; with three blurts, the second and third go straight to waiting for the
                // end of their entrance.
                GameCoroutineService.Run(WaitForBlurtToLand(blurt, i == 0, i == 0), Settings.CoreGameCoroutineTag);
                i++;
            }

            if (this._blurtsInTube.Count > 1)
            {
                GameAudioService.Play(Settings.SfxKeys.Blurtchoruswee);
            }
            else
            {
                // The integer overload of Random.Range excludes its upper bound, so this picks 0,
                // 1 or 2 with equal chance.
                switch (UnityEngine.Random.Range(0, 3))
                {
                    case 0:
                        GameAudioService.Play(Settings.SfxKeys.Blurtwee1);
                        break;
                    case 1:
                        GameAudioService.Play(Settings.SfxKeys.Blurtwee2);
                        break;
                    case 2:
                        GameAudioService.Play(Settings.SfxKeys.Blurtwee3);
                        break;
                }
            }
            // With an empty tube the count is 0 on both sides and the loop exits at once. Clearing
            // the list and counter before CommonIntro lets the next launch start from zero.
            while (this._blurtsThatLanded != _blurtsInTube.Count)
            {
                yield return 0;
            }
            _blurtsInTube.Clear();
            this._blurtsThatLanded = 0;

            GameCoroutineService.Run(CommonIntro(), Settings.CoreGameCoroutineTag);
        }

        /// <summary>
        /// Polls animator layer 1 for the target-hit and end-of-entrance tags. After the entrance
        /// ends it parks the blurt on its HomeLocator at zero local offset, resets it to idle and
        /// bumps the landing count that LeverAnimation waits on.
        /// </summary>
        private IEnumerator<float> WaitForBlurtToLand(IBlurtController blurt, bool playSlimeEffects = false, bool waitForTarget = true)
        {
            if (waitForTarget)
            {
                while (!blurt.IsCurrentTag(BlurtAnimationNames.TargetHitTag, 1))
                    yield return 0;
            }

            if (playSlimeEffects)
            {
                GameCoroutineService.Run(PlaySlimeEffects(), "ST_SlimeEffects");

                // Plays the slime-out-of-tube sound 0.5 s after the target hit, through a
                // separately tagged coroutine.
                PlayDelayedSound(Settings.SfxKeys.Slimeoutoftube, 0.5f);
            }
            GameAudioService.Play(Settings.SfxKeys.Launchbullseyeimpact);

            while (!blurt.IsCurrentTag(BlurtAnimationNames.EndEntranceTag, 1))
                yield return 0;

            blurt.SetParent(blurt.HomeLocator);
            blurt.Transform.localPosition = Vector3.zero;
            blurt.SetTrigger(BlurtAnimationNames.ResetToIdleTrigger);

            this._blurtsThatLanded++;
        }

        /// <summary>
        /// Fires three slime triggers, then follows the slime layer through the Start, Splash and
        /// Detach tags in that order, firing the matching effect at each; it waits on one tag
        /// before looking for the next.
        /// </summary>
        private IEnumerator<float> PlaySlimeEffects()
        {
            WorldController.PinballMachine.SetSlimeTrigger(SlimeAnimationNames.TargetHitTrigger);
            WorldController.PinballMachine.SetSlimeTrigger(SlimeAnimationNames.SlimeDrainTrigger);
            WorldController.PinballMachine.SetSlimeTrigger(SlimeAnimationNames.SlimeScrollTrigger);

            string slimeLayerName = WorldController.PinballMachine.GetSlimeAnimString(SlimeAnimationNames.SlimeLayerName);

            while (!WorldController.PinballMachine.IsCurrentTag(SlimeAnimationNames.StartTag, slimeLayerName))
                yield return 0;

            WorldController.PinballMachine.PlaySlimeGushFX();

            while (!WorldController.PinballMachine.IsCurrentTag(SlimeAnimationNames.SplashTag, slimeLayerName))
                yield return 0;

            // The pool fill starts together with the splash effect, not at the gush.
            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.PoolFillTrigger);
            WorldController.PinballMachine.PlaySlimeSplashFX();

            while (!WorldController.PinballMachine.IsCurrentTag(SlimeAnimationNames.DetachTag, slimeLayerName))
                yield return 0;

            WorldController.PinballMachine.PlaySlimeDetachFX();
        }

        /// <summary>
        /// Handles blurt input by gesture type. Senders that are not blurts are ignored, tap-only
        /// blurts never move, and every branch that acts restarts or clears inactivity prompts.
        /// </summary>
        protected override void OnBlurtDragged(object sender, DraggableEventArgs args)
        {
            var blurt = sender as IBlurtController;

            if (blurt == null)
                return;

            switch (args.DragType)
            {
                case DraggableEventArgs.EventType.Tapped:

                    // Tapped is the pointer-up event, which also comes at the end of a drag; only
                    // a release without a drag is a tap.
                    if (Input.touchCount > 1 || args.PointerEventData.dragging)
                    {
                        return;
                    }

                    // The tap is logged before the AcceptingInput check, with that flag recorded,
                    // so taps on blurts that are not accepting input still appear in analytics.
                    var tapEvent = new TapInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), "blurt", blurt.AcceptingInput);
                    tapEvent.SetObjectValue(blurt.SoundId);
                    LearningAnalyticsService.AddAnalyticsEvent(tapEvent);

                    // Both branches play the word, silence the others, mark the blurt tapped and
                    // kill autoplay; the draggable branch also straightens the blurt's rotation
                    // and stops the Orshouldweslime line.
                    if (blurt.OnlyAllowTapping)
                    {
                        if (!blurt.AcceptingInput)
                            return;

                        blurt.PlayWord();
                        MakeOtherBlurtsStopSpeaking(blurt);
                        blurt.TappedAtLeastOnce = true;

                        GameCoroutineService.KillAll("ST_AutoPlay");
                        GameInactivityService.Restart();
                    }
                    else
                    {
                        if (!blurt.AcceptingInput)
                            return;

                        blurt.Transform.rotation = Quaternion.identity;

                        blurt.PlayWord();
                        MakeOtherBlurtsStopSpeaking(blurt);

                        GameCoroutineService.KillAll("ST_AutoPlay");
                        blurt.TappedAtLeastOnce = true;

                        GameAudioService.Stop(Settings.NarratorVoKeys.Orshouldweslime, false);

                        GameInactivityService.Restart();
                    }

                    break;

                case DraggableEventArgs.EventType.Begin:

                    if (Input.touchCount > 1)
                    {
                        return;
                    }

                    // A drag Begin on a tap-only blurt only marks it tapped: it is not logged and
                    // does not leave its target.
                    if (blurt.OnlyAllowTapping)
                    {
                        if (!blurt.AcceptingInput)
                            return;

                        blurt.TappedAtLeastOnce = true;
                    }
                    else
                    {
                        if (!blurt.AcceptingInput)
                            return;

                        var event1 = new DragBeginInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), "blurt", blurt.AcceptingInput);
                        event1.SetObjectValue(blurt.SoundId);
                        LearningAnalyticsService.AddAnalyticsEvent(event1);

                        GameCoroutineService.KillAll("ST_AutoPlay");
                        blurt.TappedAtLeastOnce = true;
                        _dragStartTime = Time.time;

                        // The blurt is taken off its target with a MoveBlurt event before being
                        // dragged, so the target no longer reports it while it is in the air.
                        if (blurt.CurrentTarget != null)
                        {
                            blurt.CurrentTarget.RemoveBlurt(AnswerChangeEvent.EventType.MoveBlurt);
                            blurt.CurrentTarget = null;
                        }

                        BlurtDragFunctions(blurt);

                        GameInactivityService.Restart();

                        GameAudioService.Stop(Settings.NarratorVoKeys.Orshouldweslime, false);
                    }

                    break;

                // Repeats BlurtDragFunctions every frame to keep physics off and tweens killed
                // while the blurt follows Input.mousePosition projected onto the default plane.
                case DraggableEventArgs.EventType.Drag:

                    if (!blurt.AcceptingInput)
                        return;

                    if (blurt.OnlyAllowTapping)
                        return;

                    BlurtDragFunctions(blurt);

                    WorldController.MoveBlurtToScreenPosProjectedOnDefaultPlane(blurt, Input.mousePosition);

                    GameAudioService.Stop(Settings.NarratorVoKeys.Orshouldweslime, false);

                    break;

                // Decides the drop: the first target whose bounds the ray hits receives the blurt
                // through HandleBlurtDrop and the method returns. If none is hit, the drop is
                // logged as "home" and the blurt jumps back to its shelf.
                case DraggableEventArgs.EventType.End:

                    if (!blurt.AcceptingInput)
                        return;

                    if (blurt.OnlyAllowTapping)
                        return;

                    BlurtDragFunctions(blurt);

                    // The ray runs from the camera through the blurt's own centre as seen on
                    // screen, so the drop depends on where the blurt is drawn, not on the pointer
                    // position.
                    var ray = WorldController.MainCamera.ScreenPointToRay(WorldController.MainCamera.WorldToScreenPoint(blurt.CenterPosition));

                    // Targets are tested in array order, so when bounds overlap the lower index
                    // wins.
                    for (int i = 0; i < blurt.Targets.Length; ++i)
                    {
                        if (_cameraVectorResolver.IsRayIntersectingBounds(ray, blurt.Targets[i].Bounds))
                        {
                            var ev = new DragEndInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), new Vector2(args.DragPosition[0] - args.DragDelta[0], args.DragPosition[1] - args.DragDelta[1]), "blurt", (long)((Time.time - _dragStartTime) * 1000f));
                            ev.SetObjectValue(blurt.SoundId);

                            ev.SetDestinationObjectName(WorldController.PinballMachine.GetDropTargetDestinationName(blurt.Targets[i]));

                            LearningAnalyticsService.AddAnalyticsEvent(ev);

                            blurt.HandleBlurtDrop(blurt.Targets[i]);

                            return;
                        }
                    }
                    var eventa = new DragEndInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), new Vector2(args.DragPosition[0] - args.DragDelta[0], args.DragPosition[1] - args.DragDelta[1]), "blurt", (long)((Time.time - _dragStartTime) * 1000f));
                    eventa.SetObjectValue(blurt.SoundId);
                    eventa.SetDestinationObjectName("home");

                    LearningAnalyticsService.AddAnalyticsEvent(eventa);

                    // send answer change event to indicate this blurt was removed from the flipper and sent "home" manually
                    if (WorldController.PinballMachine.IsDropTargetAMainFlipperTarget(blurt.PreviousTarget) || WorldController.PinballMachine.IsDropTargetASlimeTarget(blurt.PreviousTarget))
                    {
                        // The casts to object let one expression return either the boss or
                        // non-boss snapshot as the event payload.
                        var eventEvent = new AnswerChangeEvent(AnswerChangeEvent.EventType.MoveBlurt, blurt.SoundId,
                           PlayerDataService.IsBossGame ? (object)WorldController.SlimeTimeGameplayControllerBase.GetCurrentAnswerConfigurationBoss() : WorldController.SlimeTimeGameplayControllerBase.GetCurrentAnswerConfigurationNonBoss());

                        eventEvent.SetAnswerDropzone("home");
                        
                        LearningAnalyticsService.AddAnalyticsEvent(eventEvent);
                    }

                    // Physics is turned back on here, after BlurtDragFunctions turned it off,
                    // before the shelf jump coroutine runs.
                    blurt.IsRigidBodyEnabled = true;
                    GameCoroutineService.Run(blurt.JumpToShelf(), "SlimeTimeBlurtJump");

                    GameInactivityService.Restart();

                    break;
            }
        }

        /// <summary>
        /// Prepares a blurt for manual movement: physics off, any running DOTween tween on its
        /// transform killed so it cannot fight the pointer, and reparented under the pinball
        /// machine transform.
        /// </summary>
        private void BlurtDragFunctions(IBlurtController blurt)
        {
            blurt.IsRigidBodyEnabled = false;
            blurt.Transform.DOKill();
            blurt.Transform.parent = WorldController.PinballMachine.MyTransform;
        }

        protected override void OnDoneButtonClicked(object sender, ClickableEventArgs args)
        {
            if (Input.touchCount > 1)
            {
                return;
            }
            // Logged before the lock checks, with the flag set only when the button is both
            // unlocked and enabled.
            var ev1 = new TapInteractionEvent(args.PointerEventData.position, "done_button", !DoneButtonLocked && WorldController.PinballMachine.DoneButtonEnabled);
            LearningAnalyticsService.AddAnalyticsEvent(ev1);

            if (DoneButtonLocked)
                return;

            if (!WorldController.PinballMachine.DoneButtonEnabled)
                return;

            GameCoroutineService.KillAll("ST_AutoPlay");

            GameInactivityService.State = InactivityState.None;

            // From here on blurt input, the done button lock and the button itself stay off;
            // nothing in this method turns them back on.
            WorldController.SetGameplayBlurtsToAcceptInput(false);

            GameAudioService.Stop(Settings.NarratorVoKeys.Tapthecheckmark, false);

            DoneButtonLocked = true;
            WorldController.PinballMachine.SetButtonEnabled(false);

            WorldController.HelpingHand.Hide();

            PlaySound(Settings.SfxKeys.Greenbutton, false);

            // Level one and level two count as first-response only at WALevel 0, while the boss
            // game still counts at WALevel 1; any other game type leaves the flag true.
            bool isfirstResponseCorrect = true;

            if (PlayerDataService.IsLevelOneGame || PlayerDataService.IsLevelTwoGame)
                isfirstResponseCorrect = WALevel <= 0;

            //start bossgame
            else if (PlayerDataService.IsBossGame)
                isfirstResponseCorrect = WALevel <= 1;

            bool isAnswerCorrect = false;

            // Level one is right when a matching target word sits in the rhyme zone or a
            // non-matching one sits in the slime zone. Level two and boss need both flipper checks
            // to pass; any other game type stays false.
            if (PlayerDataService.IsLevelOneGame)
            {
                isAnswerCorrect = (PlayerDataService.CurrentWordMatches && WorldController.PinballMachine.TargetBlurtInRhymeZone()) || (!PlayerDataService.CurrentWordMatches && WorldController.PinballMachine.TargetBlurtInSlimeZone());
            }
            else if (PlayerDataService.IsLevelTwoGame)
            {
                isAnswerCorrect = WorldController.PinballMachine.LevelTwoAreRhymingBlurtsOnAnswerFlippers() && WorldController.PinballMachine.LevelTwoAndBossIsNonRhymeBlurtOnDunkFlipper();
            }
            else if (PlayerDataService.IsBossGame)
            {
                isAnswerCorrect = WorldController.PinballMachine.BossAreRhymingBlurtsOnAnswerFlippers() && WorldController.PinballMachine.LevelTwoAndBossIsNonRhymeBlurtOnDunkFlipper();
            }

            SubmitEvent.EventType type = isfirstResponseCorrect ? SubmitEvent.EventType.FirstResponseCorrect : SubmitEvent.EventType.FirstResponseIncorrect;

            // Example: a boss game with one earlier miss (WALevel 1) has the first-response flag
            // still true, and a correct submit here is reported as SecondChanceCorrect instead.
            if (isAnswerCorrect && PlayerDataService.IsBossGame && WALevel == 1)
            {
                type = SubmitEvent.EventType.SecondChanceCorrect;
            }

            // send analytics
            var eventEvent = new SubmitEvent(isAnswerCorrect, type, PlayerDataService.IsBossGame ? (object)GetCurrentAnswerConfigurationBoss() : GetCurrentAnswerConfigurationNonBoss(), PlayerDataService.IsBossGame ? (object)GetCorrectAnswerConfigurationBoss() : GetCorrectAnswerConfigurationNonBoss());
            LearningAnalyticsService.AddAnalyticsEvent(eventEvent);

            if (isAnswerCorrect)
            {
                GameCoroutineService.Run(CorrectAnswerSequence(), Settings.CoreGameCoroutineTag);
            }
            else
            {
                GameCoroutineService.Run(CommonWASequence(), Settings.CoreGameCoroutineTag);
            }
        }

        /// <summary>
        /// Acts only at WALevel 1; KillAll returns how many coroutines it stopped, so WA1Reset runs
        /// only when WA1 feedback was actually playing, and a second call finds nothing and skips
        /// it.
        /// </summary>
        public void TryKillWA1Feedback()
        {
            if (WALevel == 1 && GameCoroutineService.KillAll("SlimeTimeWA1Sequence") > 0)
            {
                WA1Reset();
            }
        }

        /// <summary>
        /// Saturating increment: 0 becomes 1, 1 becomes 2, and 2 goes to 3 and is clamped back to
        /// 2.
        /// </summary>
        protected void IncrementWALevel()
        {
            WALevel++;

            if (WALevel > 2)
                WALevel = 2;
        }

        private void ResetWALevel()
        {
            WALevel = 0;
        }

        protected virtual IEnumerator<float> WA1Sequence()
        {
            yield return 0f;
        }

        protected virtual IEnumerator<float> WA2Sequence()
        {
            yield return 0f;
        }

        /// <summary>
        /// Raises WALevel before branching, so the first miss (0 to 1) plays WA1Sequence, the
        /// second (1 to 2) plays WA2Sequence, and every later miss stays at 2 and replays
        /// WA2Sequence. The score and the attempted layout are recorded before the 1 s pause.
        /// </summary>
        protected virtual IEnumerator<float> CommonWASequence()
        {
            // increment wrong attempt level
            IncrementWALevel();

            // add score
            ScoreService.AddWrongAttempt();

            // stats
            var payload = new SlimeTimeAttemptDataPayload();

            payload.AttemptedSet = PlayerDataService.IsBossGame ? (object)GetCurrentAnswerConfigurationBoss() : GetCurrentAnswerConfigurationNonBoss();

            ScoreService.AddAnswered(payload);

            yield return GameCoroutineService.WaitForSeconds(1f);

            if (WALevel == 1)
            {
                // WA - 1 (Or button)
       
                yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WA1Sequence(), "SlimeTimeWA1Sequence"));
            }
            else if (WALevel >= 2)
            {
                // WA - 2 (telephone)
                yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WA2Sequence(), "SlimeTimeWA2Sequence"));
            }
        }
        #endregion

        #region CorrectAnswer

        protected virtual IEnumerator<float> CorrectAnswerSequence()
        {
            yield return 0f;
        }
        #endregion Rhyme

        #region Round Start

        /// <summary>
        /// Acts only when more than one blurt is chained. Index 1 raises both arms when the chain
        /// holds more than two, index 2 when it holds more than three; every blurt gets the count
        /// and plays its link animation.
        /// </summary>
        protected virtual void UpdateBlurtAnimatorLinkPositions()
        {
            int i = 0;

            if (WorldController.ChainedBlurts.Count > 1)
            {
                foreach (var blurt in WorldController.ChainedBlurts)
                {
                    // Example: with four chained blurts indexes 1 and 2 raise both arms; with
                    // three, only index 1; with two, neither. This method never sets the flag back
                    // to false.
                    if (i == 1)
                    {
                        // second blurt in chain, if there are more than two blurts in a chain then make that blurt raise both arms too
                        if (WorldController.ChainedBlurts.Count > 2)
                        {
                            blurt.SetBool(BlurtAnimationNames.BothArmsFlag, true);
                        }
                    }
                    else if (i == 2)
                    {
                        // third blurt in chain, if there are more than three blurts in a chain, and there are more blurts still in the chain,
                        // then this blurt will be responsible for raising both its arms so the top blurt can link down to it
                        if (WorldController.ChainedBlurts.Count > 3)
                        {
                            blurt.SetBool(BlurtAnimationNames.BothArmsFlag, true);
                        }
                    }

                    blurt.SetInt(BlurtAnimationNames.BlurtCountInt, WorldController.ChainedBlurts.Count);

                    blurt.PlayLinkAnimation(true);

                    i++;
                }
            }
        }

        protected virtual IEnumerator<float> RoundEndNoPoints()
        {
            yield return 0f;
        }

        /// <summary>
        /// Plays a sound and returns its promise. For inactivity prompts idle at least 1 s, it
        /// first logs an event keyed "IP_" plus the sound id, e.g. an idle time of 6.2 s logs 7, or
        /// StoredInactivityTime when useStoredTime is set.
        /// </summary>
        protected IPromise PlaySound(string soundToPlay, bool fromInactivity = false, bool useStoredTime = false)
        {
            if (fromInactivity)
            {
                if (GameInactivityService.IdleTime >= 1f)
                								{
									// analytics
									var inactivityPromptEvent = new InactivityPromptEvent("IP_" + soundToPlay, (useStoredTime ?
                            StoredInactivityTime : (long)Mathf.Ceil(GameInactivityService.IdleTime)));
									LearningAnalyticsService.AddAnalyticsEvent(inactivityPromptEvent);
								}
            }

            // An exception from GameAudioService.Play is logged and handed back as a failed
            // promise instead of propagating to the caller.
            try
            {
                return GameAudioService.Play(soundToPlay);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
                return Promise.Failed(ex);
            }
        }

        /// <summary>
        /// Returns a promise that resolves after the given seconds. It also stores the idle time
        /// expected when the wait ends, e.g. 2.3 s idle plus 1.5 s stores 4, for later PlaySound
        /// calls with useStoredTime.
        /// </summary>
        protected IPromise WaitForSecondsPromise(float seconds)
        {
            // Save inactivityService.ActivityTime
            StoredInactivityTime = (long)Mathf.Ceil(GameInactivityService.IdleTime + seconds);

            var time = new Promise();

            // Cancelling kills every coroutine under the shared ST_WaitForSecondsPromise tag, so
            // all waits created here stop together and their promises are left unresolved.
            time.CancelRequested += (x, y) => KillSecondsPromise();

            GameCoroutineService.Run(this.WaitForSecondsCoroutine(time, seconds), "ST_WaitForSecondsPromise");

            return time;
        }

        void KillSecondsPromise()
        {
            GameCoroutineService.KillAll("ST_WaitForSecondsPromise");
        }

        protected IEnumerator<float> WaitForSecondsCoroutine(IPromise promise, float seconds)
        {
            yield return GameCoroutineService.WaitForSeconds(seconds);
            promise.Resolve();
        }

        /// <summary>
        /// Fire-and-forget: the sound plays after the delay under the SlimeTime_DelayedSound tag
        /// and is not logged as an inactivity prompt.
        /// </summary>
        public void PlayDelayedSound(string soundToPlay, float timeToWait)
        {
            GameCoroutineService.Run(PlayDelayedSoundCoroutine(soundToPlay, timeToWait), "SlimeTime_DelayedSound");
        }

        private IEnumerator<float> PlayDelayedSoundCoroutine(string soundToPlay, float timeToWait)
        {
            yield return GameCoroutineService.WaitForSeconds(timeToWait);
            PlaySound(soundToPlay);
        }

        /// <summary>
        /// Resolves at once; the actual ending runs in the LevelOutroSequence coroutine override.
        /// </summary>
        protected override IPromise PlayLevelOutroSequence(bool isSuccess)
        {
            return Promise.Resolved();
        }

        /// <summary>
        /// Each WaitUntilSoundDone call holds 0.25 s before and after its clip. On a pass it plays
        /// the round's beam line, Andwonthegame and a congrats line; otherwise it plays the beam
        /// count, the failed light show and three closing lines.
        /// </summary>
        private IEnumerator<float> OutroVO(bool pass)
        {
            if (pass)
            {
                GameAudioService.Play(Settings.SfxKeys.Tada);
                yield return GameCoroutineService.WaitForSeconds(1);

                WorldController.PinballMachine.RunOutroLightShow();

                if (PlayerDataService.IsRhymingRound)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Youlitupallthesunbeams);
                }
                else if (PlayerDataService.IsAlliterationRound)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Youlitupallthemoonbeams);
                }
                
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Andwonthegame);

                yield return WaitUntilSoundDone(GetNarratorCongratsAudio());
            }
            else
            {
                var sunBeams = WorldController.PinballMachine.GetTotalSunrays;

                if (sunBeams > 0)
                {
                    if (PlayerDataService.IsRhymingRound)
                    {
                        // The second format argument is the plural suffix: a count of 1 gives ""
                        // and a count of 3 gives "s". A round that is neither rhyming nor
                        // alliteration plays no beam line.
                        yield return WaitUntilSoundDone(String.Format(Settings.NarratorVoKeys.Sunbeamformat, WorldController.PinballMachine.GetTotalSunrays, (sunBeams == 1 ? "" : "s")));
                    }
                    else if (PlayerDataService.IsAlliterationRound)
                    {
                        yield return WaitUntilSoundDone(String.Format(Settings.NarratorVoKeys.Moonbeamformat, WorldController.PinballMachine.GetTotalSunrays, (sunBeams == 1 ? "" : "s")));
                    }
                }
                else
                {
                    if (PlayerDataService.IsRhymingRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Nosunbeams);
                    }
                    else if (PlayerDataService.IsAlliterationRound)
                    {
                        yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Nomoonbeams);
                    }
                }

                GameAudioService.Play(Settings.SfxKeys.Allsunbeamsflash2);

                WorldController.PinballMachine.StartOutroFailedLightShow();
                
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Goodtry);

                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Butyoudidntwinthistime);

                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.Keeppracticing);
            }
        }

        /// <summary>
        /// Each outro blurt position owns two effect objects, at 2 * position and 2 * position + 1,
        /// plus one puddle animator. Position 2 uses effects 4 and 5, switched on when layer 1
        /// reaches Slime1 and then Slime2.
        /// </summary>
        private IEnumerator<float> OutroBlurtEffects(Animator blurtAnim, int position)
        {
            blurtAnim.SetInteger("BlurtPosition", position);
            blurtAnim.SetTrigger("Outros");

            while (!blurtAnim.GetCurrentAnimatorStateInfo(1).IsTag("Slime1"))
                yield return 0f;

            WorldController.PinballMachine.OutroEffects[position * 2].SetActive(true);

            WorldController.PinballMachine.OutroPuddleAnimators[position].SetTrigger("Play");

            while (!blurtAnim.GetCurrentAnimatorStateInfo(1).IsTag("Slime2"))
                yield return 0f;

            WorldController.PinballMachine.OutroEffects[position * 2 + 1].SetActive(true);

            WorldController.PinballMachine.OutroPuddleAnimators[position].SetTrigger("Play");
        }

        /// <summary>
        /// Stops the music first. On success the robot is moved to the outro locator and the three
        /// outro blurts 0 to 2 start their effects; the method then follows the robot's layer 0
        /// through the slime, giggle and finished tags before calling GameEnd.
        /// </summary>
        protected override IEnumerator<float> LevelOutroSequence(bool isSuccess)
        {
            GameAudioService.Stop(Settings.SfxKeys.Bgmusic, false);
            if (isSuccess)
            {
                yield return GameCoroutineService.WaitUntilDone(OutroVO(true));

                GameAudioService.Play(Settings.SfxKeys.Outrobitsyslime);

                // Attach briker temporarily to outro locator which matches intro locator position
                WorldController.PinballMachine.RobotAnimator.transform.SetParent(WorldController.PinballMachine.RobotLocator);
                WorldController.PinballMachine.RobotAnimator.transform.localPosition = Vector3.zero;

                WorldController.PinballMachine.IntroOutro.SetActive(true);

                WorldController.PinballMachine.TurnOutroPuddlesOn();
                WorldController.PinballMachine.SetOutroShadowEnabled(true);

                WorldController.PinballMachine.RobotAnimator.SetTrigger(GameWorldData.Robotoutrotrigger);

                GameCoroutineService.Run(OutroBlurtEffects(WorldController.PinballMachine.OutroBlurts[0].GetAnimator, 0), Settings.CoreGameCoroutineTag);
                GameCoroutineService.Run(OutroBlurtEffects(WorldController.PinballMachine.OutroBlurts[1].GetAnimator, 1), Settings.CoreGameCoroutineTag);
                GameCoroutineService.Run(OutroBlurtEffects(WorldController.PinballMachine.OutroBlurts[2].GetAnimator, 2), Settings.CoreGameCoroutineTag);

                WorldController.RunCameraOutro();

                while (!WorldController.PinballMachine.RobotAnimator.GetCurrentAnimatorStateInfo(0).IsTag(GameWorldData.Robotslimetag))
                    yield return 0;

                WorldController.PinballMachine.TurnOutroSlimeOn();
                WorldController.PinballMachine.OutroSlime.SetTrigger("OutroPlay");


                // The giggle tag must be seen before the finished tag is checked, so the end is
                // detected only after the robot has passed through giggle.
                while (!WorldController.PinballMachine.RobotAnimator.GetCurrentAnimatorStateInfo(0).IsTag(GameWorldData.Robotgiggletag))
                    yield return 0;

                while (!WorldController.PinballMachine.RobotAnimator.GetCurrentAnimatorStateInfo(0).IsTag(GameWorldData.Robotoutrofinishedtag))
                    yield return 0;

                GameEnd(true);
            } else {
                WorldController.RunCameraOutroFail();
                yield return GameCoroutineService.WaitUntilDone(OutroVO(false));

                // Stops coroutines tagged ST_OutroFailedLightShow once all the failure lines have
                // played.
                GameCoroutineService.KillAll("ST_OutroFailedLightShow");

                GameEnd(true);
            }

            yield return 0f;
        }

        /// <summary>
        /// Only sets flat ambient lighting; the animated level intro is started from
        /// PlayRoundIntroSequence on round 0.
        /// </summary>
        protected override IPromise PlayLevelIntroSequence()
        {
            SetAmbientLighting(GameWorldData.AmbientLightColor, AmbientMode.Flat);
            return Promise.Resolved();
        }

        /// <summary>
        /// Sets up level textures and places the robot on its intro locator. It waits for the
        /// robot's sun-hit tag to start the light show and the sun hit, then waits for the
        /// intro-finished tag before hiding the intro rig and running RoundIntroSequence.
        /// </summary>
        private IEnumerator<float> StartLevelIntro()
        {
            WorldController.PinballMachine.SetupSunAndLights(GetLevelTexture(), GetLevelColor(), GetLevelTextureSlimeBits());

            // Only the first gameplay blurt receives the level slime texture here.
            WorldController.GamePlayBlurts[0].SetupSlimeTexture(GetLevelTextureSlimeBits(), GetLevelTexture());

            WorldController.PinballMachine.RobotAnimator.transform.SetParent(WorldController.PinballMachine.RobotLocatorIntro);
            WorldController.PinballMachine.RobotAnimator.transform.localPosition = Vector3.zero;
            WorldController.PinballMachine.SetOutroShadowEnabled(false);
            WorldController.PinballMachine.IntroOutro.SetActive(true);

            WorldController.PinballMachine.RobotAnimator.SetTrigger(GameWorldData.Robotintrotrigger);
            
			WorldController.RunCameraIntro();

            GameAudioService.Play(Settings.NarratorVoKeys.Letsplayslimeorchime);

			while (!WorldController.PinballMachine.RobotAnimator.GetCurrentAnimatorStateInfo(0).IsTag(GameWorldData.Robotsunhittag))
				yield return 0;

			// start sun state machine and start sun animation and sfx and start sunlight animation
			//the reason the light show starts here is because the main laser light starts up here and fully fades in before the sun comes in.
			GameCoroutineService.Run(WorldController.PinballMachine.StartIntroLightShow(), Settings.CoreGameCoroutineTag);

            WorldController.PinballMachine.SetTrigger(PinballMachineAnimationNames.SunIntroHitTrigger);

			GameAudioService.Play(Settings.SfxKeys.Chimehit);

			while (!WorldController.PinballMachine.RobotAnimator.GetCurrentAnimatorStateInfo(0).IsTag(GameWorldData.Robotintrofinishedtag))
				yield return 0;

			WorldController.PinballMachine.IntroOutro.SetActive(false);

            GameCoroutineService.Run(RoundIntroSequence(), Settings.CoreGameCoroutineTag);
        }

        /// <summary>
        /// Runs every round: the done button is locked and WALevel returns to 0, while LeverLocked
        /// is left unchanged.
        /// </summary>
        protected override IPromise ResetForRound()
        {
            PlayerDataService.ResetForRound();

            ScoreService.ResetForRound();

            DoneButtonLocked = true;

            ResetWALevel();

            return Promise.Resolved();
        }

        /// <summary>
        /// Round index 0 plays the full level intro, which ends in RoundIntroSequence; later rounds
        /// go straight to it. The promise resolves without waiting for either.
        /// </summary>
        protected override IPromise PlayRoundIntroSequence()
        {
            if (PlayerDataService.CurrentRoundIndex == 0)
            {
                GameCoroutineService.Run(StartLevelIntro());
            }
            else
            {
                GameCoroutineService.Run(RoundIntroSequence(), Settings.CoreGameCoroutineTag);
            }

            return Promise.Resolved();
        }

        protected virtual IEnumerator<float> RoundIntroSequence()
        {
            yield return 0f;
        }

        /// <summary>
        /// A count of 0 is treated as 1 to keep the division valid. Each hop waits a random time
        /// between timeBetweenhops - 0.025 and timeBetweenhops divided by the blurt count: with the
        /// default 0.25 and 3 blurts, about 0.075 to 0.083 s.
        /// </summary>
        protected IEnumerator<float> BlurtMovementSFX(float waitDelay, int loops, int numOfBlurts, float timeBetweenhops = 0.25f)
        {
            yield return GameCoroutineService.WaitForSeconds(waitDelay);

            if (numOfBlurts == 0)
            {
                numOfBlurts = 1;
            }
            for (int i = 0; i < loops; i++)
            {
                GameAudioService.Play(Settings.SfxKeys.Blurtmovement);

                yield return GameCoroutineService.WaitForSeconds(UnityEngine.Random.Range(timeBetweenhops - 0.025f, timeBetweenhops) / numOfBlurts);
            }
        }

        /// <summary>
        /// Sets the sun-out flag, then waits on either the tutorial or the round intro, both of
        /// which subclasses supply.
        /// </summary>
        protected virtual IEnumerator<float> CommonIntro()
        {
            WorldController.PinballMachine.SetBool(PinballMachineAnimationNames.Sun_Out_Flag, true);

            if (PlayerDataService.IsTutorialRound)
            {
                yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(StartTutorial(), Settings.CoreGameCoroutineTag));
            }
            else
            {
                yield return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(StartRoundIntro(), Settings.CoreGameCoroutineTag));
            }
        }

        protected virtual IEnumerator<float> StartRoundIntro()
        {
            yield return 0f;
        }

        protected virtual IEnumerator<float> StartTutorial()
        {
            yield return 0f;
        }

        /// <summary>
        /// After 0.5 s this unlocks only the done button and sets the inactivity state to
        /// TapTheCheckMark.
        /// </summary>
        protected IEnumerator<float> StartBonusSequence()
        {
            yield return GameCoroutineService.WaitForSeconds(0.5f);

            DoneButtonLocked = false;

			GameInactivityService.State = InactivityState.TapTheCheckMark;
        }
        #endregion Round Start

        #region Question
        protected override IPromise PlayQuestionSequence()
        {
            return Promise.Resolved();
        }

        //common audio playback for both clickable audio and nonclickable
        protected virtual IPromise PlayCaSequence()
        {
            return Promise.Resolved();
        }

        protected virtual IPromise CompleteCaSequence()
        {
            return Promise.Resolved();
        }
        #endregion

        #region Wrong Answer

        /// Logic
        /// Wrong Answer:
        /// -User gets it wrong fist time 
        ///-First time wrong:
        ///        - Or bubble shows up above Done button (User can tap it if they want the answer to be read out, this activity can happen any number of times in this sequecne until the player solves the problem correctly
        ///        -Also If they leave it idle too long it happens automatically , centered around idle time (It never shows to user unless this sequence happens)
        /// -Second attempt wrong response/attempt:
        ///        -(Or bubble appears, telephone appears)
        ///        -Or bubble toggle and telephone are required tap actions this time. (Or bubble might be redundant after looking at it)
        ///        
        /// </summary>
        protected virtual IPromise PlayWaSequence()
        {
            return Promise.Resolved();
        }

        #endregion

        /// <summary>
        /// Kills coroutines under the core tag, stops all audio and disposes the controller;
        /// coroutines under other tags are not part of this kill.
        /// </summary>
        protected void OnDestroy()
        {
            GameCoroutineService.KillAll(Settings.CoreGameCoroutineTag);
            GameAudioService.StopAll();

            Dispose();
        }

        /// <summary>
        /// After base setup, maps each custom inactivity state to the promise-returning sequence
        /// the inactivity service runs when that state idles.
        /// </summary>
        protected override IPromise SetupInactivityService()
        {
            var result = base.SetupInactivityService();

            // Setup sequence overrides to handle custom sequences with the MasteryInactivity.

            GameInactivityService.SetStateSequence(InactivityState.Knob, TapTheKnobSequence);

            GameInactivityService.SetStateSequence(InactivityState.DoneButton, SubmitButtonSequence);

            GameInactivityService.SetStateSequence(InactivityState.TapTheCheckMark, TapTheCheckmarkSequence);

            GameInactivityService.SetStateSequence(InactivityState.WA0Idle, WA0InactivitySequence);

            GameInactivityService.SetStateSequence(InactivityState.WA0Immediate, WA0Immediate);

            GameInactivityService.SetStateSequence(InactivityState.WA1Idle, WA1InactivitySequence);

            GameInactivityService.SetStateSequence(InactivityState.WA1Immediate, WA1Immediate);

            GameInactivityService.SetStateSequence(InactivityState.WA2Idle, WA2InactivitySequence);

            GameInactivityService.SetStateSequence(InactivityState.WA2Immediate, WA2Immediate);

            return result;
        }

        #region InactivitySequences

        /// <summary>
        /// kill false asks for the submit prompt (DoneButton). kill true falls back to the idle
        /// state for WALevel: 0 gives WA0Idle, 1 gives WA1Idle, and 2 leaves the state unchanged.
        /// </summary>
        public void SubmitButtonSequenceExecutor(bool kill = false)
        {
            if (!kill)
            {
                GameInactivityService.State = InactivityState.DoneButton;
                return;
            }

            if (WALevel == 0)
            {
                GameInactivityService.State = InactivityState.WA0Idle;
                return;
            }
            else if (WALevel == 1)
            {
                GameInactivityService.State = InactivityState.WA1Idle;
            }
        }

        /// <summary>
        /// Builds the submit prompt for the game and round type. The wiggle helpers return already
        /// resolved promises while their coroutine waits out the delay, so each sequence moves on
        /// to its voice lines at once; unmatched cases return a resolved promise.
        /// </summary>
        protected virtual IPromise SubmitButtonSequence()
        {
            if (PlayerDataService.IsLevelOneGame)
            {
                if (PlayerDataService.IsRhymingRound)
                {
                    // In level one the wiggle targets the slime blurt when the target blurt sits
                    // in the slime zone, and the flipper blurts otherwise.
                    return PromiseUtilities.Sequence(
                        () => WorldController.PinballMachine.TargetBlurtInSlimeZone() ?
                            SlimeBlurtWigglePromise(1f) :
                                FlipperBlurtsWigglePromise(1f),

                        () => PlaySound(GetSubmitButtonVO(), true)
                    );
                }
                else if (PlayerDataService.IsAlliterationRound)
                {
                    return PromiseUtilities.Sequence(
                        () => WorldController.PinballMachine.TargetBlurtInSlimeZone() ?
                                SlimeBlurtWigglePromise(1f) :
                                    FlipperBlurtsWigglePromise(1f),

                        () => PlaySound(GetSubmitButtonVO(), true),

                        () => PlaySound(Settings.NarratorVoKeys.Tapthecheckmark, true)
                    );
                }
            }
            else
            {
                if (PlayerDataService.IsLevelTwoGame)
                {
                    return PromiseUtilities.Sequence(
                        () => FlipperBlurtsWigglePromise(1f),

                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, null, 1.25f, false, LightAttractTypes.Telephone),

                        () => PlaySound(GetSubmitButtonVO(), true),

                        () => PlaySound(Settings.NarratorVoKeys.Tapthecheckmark, true)
                    );
                }
                else if (PlayerDataService.IsBossGame)
                {
                    // The boss game lights both flippers and uses 0.75 s timings instead of the 1
                    // s and 1.25 s used in level two.
                    return PromiseUtilities.Sequence(
                        () => FlipperBlurtsWigglePromise(0.75f),

                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperLeft, null, 0.75f, false, LightAttractTypes.Telephone),

                        () => WorldController.PinballMachine.TurnAttractOn(LightAttracts.FlipperRight, null, 0.75f, false, LightAttractTypes.Telephone),

                        () => PlaySound(GetSubmitButtonVO(), true),

                        () => PlaySound(Settings.NarratorVoKeys.Tapthecheckmark, true)
                    );
                }
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// Single prompt sequence; passing true makes PlaySound log it as an inactivity prompt.
        /// </summary>
        protected virtual IPromise TapTheKnobSequence()
        {
            return PromiseUtilities.Sequence(
                () => PlaySound(Settings.NarratorVoKeys.Taphere, true)
                );
        }

        protected IEnumerator<float> DelayedFlipperAttract(LightAttracts attract, float timeToWait = 0f)
        {
            yield return GameCoroutineService.WaitForSeconds(timeToWait);

            // make the flipper where the blurts need to be move make sure the light is activated as well.
            WorldController.PinballMachine.TurnAttractOn(attract);
        }

        /// <summary>
        /// These return resolved promises immediately; the wiggle runs later under the
        /// ST_IP_AttractWiggle tag.
        /// </summary>
        protected IPromise ShelfBlurtWigglePromise(float delay = 0f)
        {
            GameCoroutineService.Run(WiggleShelfBlurtsAfterDelay(delay), "ST_IP_AttractWiggle");

            return Promise.Resolved();
        }

        protected IPromise SlimeBlurtWigglePromise(float delay)
        {
            GameCoroutineService.Run(WiggleSlimeBlurtsAfterDelay(delay), "ST_IP_AttractWiggle");

            return Promise.Resolved();
        }

        protected IPromise FlipperBlurtsWigglePromise(float delay)
        {
            GameCoroutineService.Run(WorldController.PinballMachine.MakeFlipperBlurtsAttract(delay), "ST_IP_AttractWiggle");

            return Promise.Resolved();
        }

        /// <summary>
        /// The slime trigger may be empty, in which case GetBlurtInUse yields null and nothing
        /// plays.
        /// </summary>
        private IEnumerator<float> WiggleSlimeBlurtsAfterDelay(float delay)
        {
            yield return GameCoroutineService.WaitForSeconds(delay);

            IBlurtController slimeBlurt = WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse();

            if (slimeBlurt != null)
                slimeBlurt.PlayExpression(BlurtExpression.Attraction);
        }

        /// <summary>
        /// Checks shelves 1 to 3 one by one; empty shelves are skipped.
        /// </summary>
        private IEnumerator<float> WiggleShelfBlurtsAfterDelay(float delay)
        {
            yield return GameCoroutineService.WaitForSeconds(delay);

            IBlurtController shelf1 = WorldController.PinballMachine.GetDropTargetByShelfNumber(1).GetBlurtInUse();
            IBlurtController shelf2 = WorldController.PinballMachine.GetDropTargetByShelfNumber(2).GetBlurtInUse();
            IBlurtController shelf3 = WorldController.PinballMachine.GetDropTargetByShelfNumber(3).GetBlurtInUse();

            if (shelf1 != null)
                shelf1.PlayExpression(BlurtExpression.Attraction);
            if (shelf2 != null)
                shelf2.PlayExpression(BlurtExpression.Attraction);
            if (shelf3 != null)
                shelf3.PlayExpression(BlurtExpression.Attraction);
        }

        protected virtual IPromise TapTheCheckmarkSequence()
        {
            return PromiseUtilities.Sequence(
                () => PlaySound(Settings.NarratorVoKeys.Tapthecheckmark, true)
                );
        }

        protected IPromise HideHelpingHand()
        {
            WorldController.HelpingHand.Hide();

            return Promise.Resolved();
        }

        protected IPromise ShowHelpingHand()
        {
            WorldController.HelpingHand.Show(false);

            return Promise.Resolved();
        }

        protected IPromise DragHelpingHand(Vector3 from, Vector3 to)
        {
            ShowHelpingHand();

            WorldController.HelpingHand.TweenFromTo(from, to, 2f);

            return Promise.Resolved();
        }

        /// <summary>
        /// Shows the hand and then shows it again at the given position with true, so the position
        /// call is the one that takes effect last.
        /// </summary>
        protected IPromise HoverHelpingHand(Vector3 pos)
        {
            ShowHelpingHand();

            WorldController.HelpingHand.Show(pos, true);

            return Promise.Resolved();
        }

        #endregion

        /// <summary>
        /// The first call returns Greatjob. Later calls draw without replacement from a pool of
        /// indexes 0 to 3 refilled when empty, so each run of four calls uses Congrats[0] to [3]
        /// once each.
        /// </summary>
        protected string GetNarratorCongratsAudio()
        {
            if (!_congratsUsedOnce)
            {
                _congratsUsedOnce = true;
                return Settings.NarratorVoKeys.Greatjob;
            }
            else
            {
                if (_narratorCongratsAudio == null || _narratorCongratsAudio.Count == 0)
                {
                    _narratorCongratsAudio = new List<int>() { 0, 1,2,3 };
                    _narratorCongratsAudio.Shuffle();
                }

                // Example: with a pool of [2, 0, 3, 1], a random index of 1 returns Congrats[0]
                // and leaves [2, 3, 1].
                var toReturnIndex = UnityEngine.Random.Range(0, _narratorCongratsAudio.Count);

                var toReturn = _narratorCongratsAudio[toReturnIndex];

                _narratorCongratsAudio.RemoveAt(toReturnIndex);

                switch (toReturn)
                {
                    case 0: return Settings.NarratorVoKeys.Congrats[0];
                    case 1: return Settings.NarratorVoKeys.Congrats[1];
                    case 2: return Settings.NarratorVoKeys.Congrats[2];
                    case 3: return Settings.NarratorVoKeys.Congrats[3];
                }

                return Settings.NarratorVoKeys.Congrats[4];

            }

        }

        private List<int> _narratorCongratsAudio;

        /// <summary>
        /// Runs WaitForSound under the core tag and returns a value to yield on, so a caller waits
        /// the delay, the clip and a 0.25 s tail; with the default, 0.25 + clip + 0.25.
        /// </summary>
        protected float WaitUntilSoundDone(string soundId, float delay = 0.25f)
        {
            return GameCoroutineService.WaitUntilDone(GameCoroutineService.Run(WaitForSound(soundId, delay), Settings.CoreGameCoroutineTag));
        }

        protected IEnumerator<float> WaitForSound(string soundId, float delay)
        {
            yield return GameCoroutineService.WaitForSeconds(delay);

            var sound = PlaySound(soundId);

            // Polls each frame until the play promise is resolved or rejected; a rejected sound
            // ends the wait the same way a finished one does.
            while (sound.State != PromiseState.Resolved && sound.State != PromiseState.Rejected)
            {
                yield return 0f;
            }

            yield return GameCoroutineService.WaitForSeconds(0.25f);
        }

        /// <summary>
        /// Level one picks its line by whether the target blurt is in the slime zone and by round
        /// type; level two and boss share the same two lines. Any unmatched case returns an empty
        /// key.
        /// </summary>
        protected virtual string GetSubmitButtonVO()
        {
            if (PlayerDataService.IsLevelOneGame)
            {
                if (WorldController.PinballMachine.TargetBlurtInSlimeZone())
                {
                    if (PlayerDataService.IsRhymingRound)
                    {
                        return Settings.NarratorVoKeys.Ifyouthinkthiswordoesntrhymetapthecheckmark;
                    }
                    else if (PlayerDataService.IsAlliterationRound)
                    {
                        return Settings.NarratorVoKeys.Ifyouthinkthiswordstartswithadifferentsound;
                    }
                }
                else
                {
                    if (PlayerDataService.IsRhymingRound)
                    {
                        return Settings.NarratorVoKeys.Ifyouthinkallthesewordsrhymetapthecheckmark;
                    }
                    else if (PlayerDataService.IsAlliterationRound)
                    {
                        return Settings.NarratorVoKeys.Ifyouthinkthesewordsstartwiththesamesound;
                    }
                }
            }
            else if (PlayerDataService.IsLevelTwoGame)
            {
                if (PlayerDataService.IsRhymingRound)
                {
                    return Settings.NarratorVoKeys.Ifyouthinkthesewordsrhyme;
                }
                else if (PlayerDataService.IsAlliterationRound)
                {
                    return Settings.NarratorVoKeys.Ifyouthinkthesewordsstartwiththesamesound;
                }
            }
            else if (PlayerDataService.IsBossGame)
            {
                if (PlayerDataService.IsRhymingRound)
                {
                    return Settings.NarratorVoKeys.Ifyouthinkthesewordsrhyme;
                }
                else if (PlayerDataService.IsAlliterationRound)
                {
                    return Settings.NarratorVoKeys.Ifyouthinkthesewordsstartwiththesamesound;
                }
            }

            return "";
        }


        /// <summary>
        /// Needs CurrentRhymePairs to hold at least two pairs of two words: pair 0 fills the first
        /// chime array, pair 1 the second, and the distractor is the slime word.
        /// </summary>
        public AnswerConfigurationBoss GetCorrectAnswerConfigurationBoss()
        {
            return new AnswerConfigurationBoss(new string[] { PlayerDataService.CurrentRhymePairs[0][0],
                PlayerDataService.CurrentRhymePairs[0][1] }, new string[] { PlayerDataService.CurrentRhymePairs[1][0], PlayerDataService.CurrentRhymePairs[1][1] }, PlayerDataService.CurrentDistractor);
        }

        /// <summary>
        /// Level two uses rhyme pair 0 and the distractor. Otherwise the level one answer applies,
        /// and its slime word is the target word only when it does not match, empty when it does.
        /// </summary>
        public AnswerConfigurationNonBoss GetCorrectAnswerConfigurationNonBoss()
        {
            if (PlayerDataService.IsLevelTwoGame)
            {
                return new AnswerConfigurationNonBoss(new string[] { PlayerDataService.CurrentRhymePairs[0][0],
                PlayerDataService.CurrentRhymePairs[0][1] }, PlayerDataService.CurrentDistractor);
            }
            else
            {
                return new AnswerConfigurationNonBoss(GenerateCorrectFlipperAnswerStringLevelOne(), (PlayerDataService.CurrentWordMatches ? "" : PlayerDataService.CurrentTargetWord));
            }
        }
        /// <summary>
        /// Chain sound ids, plus the target word appended when it matches: chained [a, b] with a
        /// match gives [a, b, target], without a match [a, b].
        /// </summary>
        string[] GenerateCorrectFlipperAnswerStringLevelOne()
        {
            string[] chimes = new string[WorldController.ChainedBlurts.Count + (PlayerDataService.CurrentWordMatches ? 1 : 0)];

            for (int i = 0; i < WorldController.ChainedBlurts.Count; i++)
            {
                chimes[i] = WorldController.ChainedBlurts[i].SoundId;
            }

            if (PlayerDataService.CurrentWordMatches)
                chimes[chimes.Length - 1] = PlayerDataService.CurrentTargetWord;


            return chimes;
        }

        protected string[] GetStartingAnswersLevelOne()
        {
            string[] chimes = new string[WorldController.ChainedBlurts.Count];

            for (int i = 0; i < WorldController.ChainedBlurts.Count; i++)
            {
                chimes[i] = WorldController.ChainedBlurts[i].SoundId;
            }

            return chimes;
        }
        /// <summary>
        /// Reads the live board: the current flipper configuration and the sound id of the blurt on
        /// the slime trigger, or an empty string when that target is empty.
        /// </summary>
        public AnswerConfigurationNonBoss GetCurrentAnswerConfigurationNonBoss()
        {
            if (PlayerDataService.IsLevelTwoGame)
            {
                return new AnswerConfigurationNonBoss(WorldController.PinballMachine.GetCurrentFlipperConfiguration(), WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse() != null ? WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse().SoundId : "");
            }
            else
            {
                return new AnswerConfigurationNonBoss(WorldController.PinballMachine.GetCurrentFlipperConfiguration(), WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse() != null ? WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse().SoundId : "");
            }


        }

        /// <summary>
        /// Boss version: both flipper configurations plus the slime trigger's blurt sound id, empty
        /// when no blurt is there.
        /// </summary>
        public AnswerConfigurationBoss GetCurrentAnswerConfigurationBoss()
        {

            return new AnswerConfigurationBoss(WorldController.PinballMachine.GetCurrentFlipperConfigurationBoss1(), WorldController.PinballMachine.GetCurrentFlipperConfigurationBoss2(), WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse() != null ? WorldController.PinballMachine.GetDropTargetByName(DropTargetNames.SlimeTrigger).GetBlurtInUse().SoundId : "");

        }

        /// <summary>
        /// Plays Blurtswoahh each time the blurt reaches its idle-break tag, then after the
        /// ready-to-launch tag restarts itself under the BlurtStackSFX tag, so it repeats until
        /// TryLever kills that tag.
        /// </summary>
        protected IEnumerator<float> BlurtsStackIdleBreakSFX(IBlurtController blurtToWaitFor)
        {
            while (!blurtToWaitFor.IsCurrentTag(BlurtAnimationNames.IdleBreakTag, 1))
                yield return 0;

            GameAudioService.Play(Settings.SfxKeys.Blurtswoahh);

            while (!blurtToWaitFor.IsCurrentTag(BlurtAnimationNames.ReadyToLaunchTag, 1))
                yield return 0;

            GameCoroutineService.Run(BlurtsStackIdleBreakSFX(blurtToWaitFor), "BlurtStackSFX");

        }
    }
}
