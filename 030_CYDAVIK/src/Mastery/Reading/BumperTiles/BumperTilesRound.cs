/*
 * Runs one round of the tile-tapping game, in which cars carrying letters drive around and the
 * child taps every car whose letter matches the target. Setup gives each car its letter, position
 * and speed, and Play then runs the intro, gameplay and outro steps in the order added. The intro
 * registers ManualUpdate, which moves the cars each frame and, on Easy, steers the helping hand
 * toward a target car. Gameplay ends after three correct taps and once the crane finishes
 * collecting. Wrong taps outside Easy are stored as slips, which decide the score, the hints, the
 * feedback and the analytics.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.UpdateLoop;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;
using static CYDAVIK.Mastery.Reading.LearningAnalytics.Events.SubmitEvent;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    internal class BumperTilesRound : IBumperTilesRound
    {
        /// <summary>
        /// 1 when the round had at most one slip, 0 from the second slip on. Slips are recorded
        /// only outside Easy, so Easy rounds always score 1.
        /// </summary>
        public int Score
        {
            get
            {
                if (_slips.Count > 1)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }

        [Inject]
        private IBumperTilesAudioManager _audioManager;
        [Inject]
        private IHelpingHandService _helpingHand;
        [Inject]
        private IBumperTilesInactivityService _inactivityService;
        [Inject]
        private IBumperTilesLearningAnalyticsReporter _analyticsService;
        [Inject]
        private BumperTilesAudio _audioKeys;
        [Inject]
        private IUpdateService _updateService;
        [Inject]
        private IWaitPromiseService _waitPromiseService;

        /// <summary>
        /// Applied to the helping hand in Setup so it is drawn at 80% size over the cars.
        /// </summary>
        private readonly Vector3 _helpingHandScale = Vector3.one * 0.8f;

        private List<BumperTilesCar> _cars;
        private BumperTilesArena _arena;
        private BumperTilesRoundDataPayload _roundData;
        /// <summary>
        /// One entry per wrong tap outside Easy; read by Score, PlayInstructionsPrompt,
        /// WrongAnswerFeedback, RoundOutro and GetSummary.
        /// </summary>
        private List<BumperTilesAttemptData> _slips = new List<BumperTilesAttemptData>();
        private int _collectedCars;
        /// <summary>
        /// Created in RoundGameplay and resolved by OnCorrectAnswer on the third collected car.
        /// </summary>
        private IPromise _roundGameplay;
        /// <summary>
        /// Kept so CancelAllVoSequences and OnCarTap can tell whether wrong-answer or instruction
        /// audio is still pending.
        /// </summary>
        private IPromise _wrongAnswerFeedbackPromise;
        private IPromise _instructionPromise;
        /// <summary>
        /// True while ManualUpdate has shown the hand over a car, so the hand is hidden once, when
        /// no valid car remains.
        /// </summary>
        private bool _isShowingTutorialHand;
        private bool _isPaused;
        private BumperTilesCar _helpingHandCar;

        public void Setup(
            BumperTilesRoundDataPayload roundData,
            List<BumperTilesCar> cars,
            List<Vector3> carPlacements,
            BumperTilesArena arena)
        {
            _roundData = roundData;
            _cars = cars;
            _arena = arena;

            // Copies AllLetters so the shuffle below works on a separate list.
            List<string> allLetters = new List<string>(_roundData.AllLetters);

            // we want things to be the same for the intro, so we only shuffle after the first round
            if (_roundData.RoundIndex > 0)
            {
                allLetters.Shuffle();
            }

            // Cars and placements are indexed by letter position, so both lists need at least as
            // many entries as there are letters.
            for (var i = 0; i < allLetters.Count; i++)
            {
                _cars[i].Setup(allLetters[i], arena.GameCamera, carPlacements[i], _roundData.CarSpeed);
            }

            _helpingHand.SetScaleOffset(_helpingHandScale);
        }

        public IPromise Play()
        {
            List<Func<IPromise>> sequence = new List<Func<IPromise>>();

            sequence.Add(RoundIntro);
            sequence.Add(RoundGameplay);
            sequence.Add(RoundOutro);

            return PromiseUtilities.Sequence(sequence);
        }

        private IPromise RoundIntro()
        {
            // Registered here and removed by StopUpdating or Dispose; the cars only move while
            // this callback is registered.
            _updateService.AddUpdateCallback(UpdateType.RawUpdate, ManualUpdate);
            _analyticsService.StartRound(GameRoundType.Tapping, _roundData.RoundIndex, _roundData.Target);

            List<Func<IPromise>> sequence = new List<Func<IPromise>>();

            // Only the first round plays the game title line and raises Bitsy's sign.
            if (_roundData.RoundIndex == 0)
            {
                sequence.Add(() =>
                {
                    _arena.Bitsy.RaiseSign();
                    return _audioManager.PlayWithDelays(_audioKeys.LetsPlayBumperTiles, "");
                });
            }

            sequence.Add(PlayInstructionsPrompt);

            sequence.Add(() => _audioManager.PlayWithDelays(_audioKeys.ReadySetGo, ""));

            // The first question starts at the end of the intro, so its timing begins when the
            // cars become tappable.
            sequence.Add(() =>
            {
                _analyticsService.StartQuestion();
                return Promise.Resolved();
            });

            // Tapping Bitsy and every inactivity prompt both go through OnTapBitsy, so an idle
            // child hears the same instructions a tap would give. Both are unsubscribed once three
            // cars are collected.
            _arena.Bitsy.OnTapped += OnTapBitsy;
            _inactivityService.Init(OnTapBitsy, _roundData.Target);

            return PromiseUtilities.Sequence(sequence);
        }

        private IPromise OnTapBitsy()
        {
            // A new prompt starts only when none is playing; repeat taps during a prompt get a
            // resolved promise and change nothing.
            if (_instructionPromise == null || _instructionPromise.State != PromiseState.Pending)
            {
                CancelAllVoSequences();
                _instructionPromise = null;
                _instructionPromise = PlayInstructionsPrompt();
                // A cancelled prompt never reaches the step that restores the round count, so the
                // count is restored on cancel instead.
                _instructionPromise.CancelRequested += (promise, args) => _arena.Bitsy.ShowRoundCount();
                return _instructionPromise;
            }
            else
            {
                return Promise.Resolved();
            }
        }

        private IPromise PlayInstructionsPrompt()
        {
            List<Func<IPromise>> sequence = new List<Func<IPromise>>();
            // Decided once per call: the letter is shown when the payload asks for it, or on Hard
            // once two or more slips exist, e.g. a Hard round with slips.Count 2 shows it even
            // when ShowLetter is false.
            bool showLetter = _roundData.ShowLetter || (_roundData.Difficulty == DifficultySetting.Hard && _slips.Count >= 2);
            sequence.Add(() =>
            {
                if (showLetter)
                {
                    _arena.Bitsy.ShowLetter(_roundData.Target);
                }
                return _audioManager.PlayWithDelays(_audioKeys.TapAllOfTheTilesThatHaveTheLetter, "", 0f, 0.15f);
            });
            sequence.Add(() => _arena.Bitsy.SayLetter(_roundData.Target.ToLower()));
            sequence.Add(() =>
            {
                if (showLetter)
                {
                    _arena.Bitsy.ShowRoundCount();
                }
                return Promise.Resolved();
            });
            return PromiseUtilities.Sequence(sequence);
        }

        /// <summary>
        /// Cancels any pending instruction or wrong-answer audio and restarts the idle timer. The
        /// helping hand is hidden here only outside Easy, because on Easy ManualUpdate shows and
        /// hides it every frame.
        /// </summary>
        private void CancelAllVoSequences()
        {
            if (_instructionPromise != null && _instructionPromise.State == PromiseState.Pending)
            {
                _instructionPromise.RequestCancel();
            }

            if (_wrongAnswerFeedbackPromise != null && _wrongAnswerFeedbackPromise.State == PromiseState.Pending)
            {
                _wrongAnswerFeedbackPromise.RequestCancel();
            }

            if (_roundData.Difficulty != DifficultySetting.Easy)
            {
                _helpingHand.Hide();
            }

            _inactivityService.RestartTimer();
        }

        private IPromise RoundGameplay()
        {
            _roundGameplay = new Promise();
            _inactivityService.RestartTimer();

            foreach (var car in _cars)
            {
                car.IsDriving = true;
                car.AllowInteractions = true;
                car.OnTapped += OnCarTap;
            }
            _arena.Bitsy.AllowInteractions = true;

            // The returned promise resolves only after the third correct tap resolves
            // _roundGameplay and the crane's wait then completes.
            return _roundGameplay.Chain(_arena.Crane.WaitUntilDoneCollecting);
        }

        private void ManualUpdate(float updateTime)
        {
            // While paused, cars stop updating and the helping hand is left where it is.
            if (!_isPaused)
            {
                foreach (var c in _cars)
                {
                    // Each car receives the full car list for its own update.
                    c.ManualUpdate(_cars);
                }

                if (_roundData.Difficulty == DifficultySetting.Easy)
                {
                    // Revalidate helping hand found car
                    if (_helpingHandCar == null || !_helpingHandCar.IsDriving || IsHelpingHandObscuringAnotherCar(_helpingHandCar))
                    {
                        _helpingHandCar = null;
                        foreach (var c in _cars)
                        {
                            // Picks the first driving car with the target letter whose hand would
                            // not cover another car; if none qualifies, _helpingHandCar stays
                            // null.
                            if (c != _helpingHandCar && c.IsDriving && c.Tile.Letter == _roundData.Target && !IsHelpingHandObscuringAnotherCar(c))
                            {
                                _helpingHandCar = c;
                                _isShowingTutorialHand = true;
                                break;
                            }
                        }
                    }

                    // The hand is re-shown at the car's current position every frame so it follows
                    // the moving car.
                    if (_helpingHandCar != null)
                    {
                        _helpingHand.Show(_helpingHandCar.transform.position, false);
                    }
                    else if (_isShowingTutorialHand)
                    {
                        _isShowingTutorialHand = false;
                        _helpingHand.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// True when any other car is below the given car by IsOtherCarBelow; false for null.
        /// </summary>
        private bool IsHelpingHandObscuringAnotherCar(BumperTilesCar helpingHandCar)
        {
            if (helpingHandCar != null)
            {
                foreach (var c in _cars)
                {
                    if (c != helpingHandCar && helpingHandCar.IsOtherCarBelow(c))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void SetPause(bool paused)
        {
            _isPaused = paused;
        }

        private void OnCarTap(BumperTilesCar car)
        {
            // Every tap, right or wrong, counts as activity and restarts the idle timer.
            _inactivityService.RestartTimer();
            if (car.Tile.Letter == _roundData.Target)
            {
                CancelAllVoSequences();
                OnCorrectAnswer(car);
            }
            else
            {
                // On Easy, wrong taps are ignored while wrong-answer feedback is still playing; on
                // other difficulties each wrong tap cancels current audio and starts new feedback.
                if (_roundData.Difficulty == DifficultySetting.Easy)
                {
                    if (_wrongAnswerFeedbackPromise == null || _wrongAnswerFeedbackPromise.State != PromiseState.Pending)
                    {
                        CancelAllVoSequences();
                        OnWrongAnswer(car);
                    }
                }
                else
                {
                    CancelAllVoSequences();
                    OnWrongAnswer(car);
                }
            }
        }

        private IPromise OnCorrectAnswer(BumperTilesCar tappedCar)
        {
            // Easy submissions are logged as FirstAttempt, all others as Default.
            var eventType = _roundData.Difficulty == DifficultySetting.Easy ? EventType.FirstAttempt : EventType.Default;
            _analyticsService.Submit(true, eventType, tappedCar.Tile.Letter, _roundData.Target);

            _inactivityService.RestartTimer();

            _collectedCars++;

            tappedCar.OnCorrectTap(_roundData.SayLetterOnTap);
            _arena.Crane.CollectCar(tappedCar);

            _analyticsService.StartQuestion();

            // The round ends after three correct cars whatever the number of letters: the timer
            // stops, cars and Bitsy stop taking taps and lose their handlers, and gameplay
            // resolves.
            if (_collectedCars == 3)
            {
                _inactivityService.CancelTimer();

                foreach (var c in _cars)
                {
                    c.AllowInteractions = false;
                    c.OnTapped -= OnCarTap;
                }
                _arena.Bitsy.OnTapped -= OnTapBitsy;
                _arena.Bitsy.AllowInteractions = false;

                _roundGameplay.Resolve();
            }
            else
            {
                _analyticsService.StartQuestion();
            }

            return Promise.Resolved();
        }

        private IPromise OnWrongAnswer(BumperTilesCar tappedCar)
        {
            var eventType = _roundData.Difficulty == DifficultySetting.Easy ? EventType.FirstAttempt : EventType.Default;
            _analyticsService.Submit(false, eventType, tappedCar.Tile.Letter, _roundData.Target);

            // The idle timer is stopped while feedback plays and restarted when the feedback
            // promise resolves.
            _inactivityService.CancelTimer();
            _wrongAnswerFeedbackPromise = null;
            // Easy shows the tutorial feedback and records no slip; other difficulties record a
            // slip first, so WrongAnswerFeedback sees the count including this tap.
            if (_roundData.Difficulty == DifficultySetting.Easy)
            {
                _wrongAnswerFeedbackPromise = TutorialWAFeedback();
                // Cancelling the tutorial skips its last step, so the round count is restored
                // here.
                _wrongAnswerFeedbackPromise.CancelRequested += (promise, args) => _arena.Bitsy.ShowRoundCount();
            }
            else
            {
                AddSlip(tappedCar);
                _wrongAnswerFeedbackPromise = WrongAnswerFeedback(tappedCar);
            }
            return _wrongAnswerFeedbackPromise.Then(_inactivityService.RestartTimer);
        }

        private IPromise TutorialWAFeedback()
        {
            // Logged as feedback level 1, before any audio plays.
            _analyticsService.Feedback("The_Letter_" + _roundData.Target + "_Looks_Like_This", 1);
            List<Func<IPromise>> sequence = new List<Func<IPromise>>();
            _arena.Bitsy.ShowLetter(_roundData.Target);
            sequence.Add(() => _audioManager.PlayWithDelays(_audioKeys.TheLetterXLooksLikeThis, _roundData.Target.ToLower()));
            sequence.Add(() => _audioManager.PlayWithDelays(_audioKeys.OnlyTapTheLetterTilesThatHaveTheLetter, ""));
            sequence.Add(() => _arena.Bitsy.SayLetter(_roundData.Target.ToLower()));
            sequence.Add(() =>
            {
                _arena.Bitsy.ShowRoundCount();
                return Promise.Resolved();
            });
            return PromiseUtilities.Sequence(sequence);
        }

        private IPromise WrongAnswerFeedback(BumperTilesCar car)
        {
            List<Func<IPromise>> sequence = new List<Func<IPromise>>();

            sequence.Add(() => car.OnWrongTap(_roundData.Difficulty));

            // The first slip gets encouragement, plus a tap-Bitsy hint in round 0; the second and
            // later slips replay the instructions as level 2 feedback.
            if (_slips.Count == 1)
            {
                bool tutorialOneShown = false;
                if (_roundData.RoundIndex == 0)
                {
                    _analyticsService.Feedback("If_You_Want_To_Hear_The_Letter_Youre_Looking_For_Tap_Here", 1);
                    tutorialOneShown = true;
                    sequence.Add(()=>_audioManager.PlayWithDelays(_audioKeys.IfYouWantToHearTheLetterYoureLookingForTapHere, ""));
                }
                // Random.Range with int bounds returns 0, 1 or 2. In round 0 only the hint name is
                // logged, but an encouragement line still plays after it.
                switch (UnityEngine.Random.Range(0, 3))
                {
                    case 0:
                        if (!tutorialOneShown)
                        {
                            _analyticsService.Feedback("Good_Try", 1);
                        }
                        goto default;
                    case 1:
                        if (!tutorialOneShown)
                        {
                            _analyticsService.Feedback("Nice_Try", 1);
                        }
                        goto default;
                    case 2:
                        if (!tutorialOneShown)
                        {
                            _analyticsService.Feedback("Try_Again", 1);
                        }
                        goto default;
                    default:
                        sequence.Add(() =>
                        {
                            // The spoken line is drawn separately when this step runs.
                            switch (UnityEngine.Random.Range(0, 3))
                            {
                                case 0:
                                    return _audioManager.PlayWithDelays(_audioKeys.GoodTry, "");
                                case 1:
                                    return _audioManager.PlayWithDelays(_audioKeys.NiceTry, "");
                                case 2:
                                    return _audioManager.PlayWithDelays(_audioKeys.TryAgain, "");
                                default:
                                    return Promise.Resolved();
                            }
                        });
                        break;
                }
            }
            else
            {
                _analyticsService.Feedback("Tap_All_Of_The_Tiles_That_Have_The_Letter_" + _roundData.Target, 2);
                sequence.Add(()=>
                {
                    // Stored in _instructionPromise so a later Bitsy tap or CancelAllVoSequences
                    // can see and cancel it.
                    _instructionPromise = PlayInstructionsPrompt();
                    _instructionPromise.CancelRequested += (promise, args) => _arena.Bitsy.ShowRoundCount();
                    return _instructionPromise;
                });
            }
            return PromiseUtilities.Sequence(sequence);
        }

        private IPromise RoundOutro()
        {
            // Neither the checkmark wait nor the praise audio is awaited; the checkmark appears
            // 0.3 after the outro starts, marked correct only when Score is 1.
            _waitPromiseService.Run(0.3f).Then(() => _arena.Bitsy.AddCheckmark(Score == 1));

            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    _audioManager.PlayWithDelays(_audioKeys.Terrific, "");
                    break;
                case 1:
                    _audioManager.PlayWithDelays(_audioKeys.NiceWork, "");
                    break;
                case 2:
                    _audioManager.PlayWithDelays(_audioKeys.Fantastic, "");
                    break;
            }

            // Runs after Bitsy's transition ends. Scaffolding counts as used when any slip exists,
            // and attempts are slips plus 3, e.g. 2 slips give 5.
            return _arena.Bitsy.TriggerRoundTransitionEnd().Then(() => _analyticsService.EndRound(Score == 1, _slips.Count > 0, _slips.Count + 3));
        }

        /// <summary>
        /// Besides removing the update callback, resets every car's wheels.
        /// </summary>
        public void StopUpdating()
        {
            _updateService.RemoveUpdateCallback(UpdateType.RawUpdate, ManualUpdate);
            foreach (var car in _cars)
            {
                car.ResetWheels();
            }
        }

        private void AddSlip(BumperTilesCar car)
        {
            _slips.Add(new BumperTilesAttemptData(car));
        }

        public BumperTilesRoundSummary GetSummary()
        {
            // Passes the live slip list, so slips added after this call also show in the summary.
            return new BumperTilesRoundSummary(_roundData.Target, _slips);
        }

        /// <summary>
        /// Only removes the update callback; the Bitsy and car tap handlers stay subscribed unless
        /// the third correct tap removed them.
        /// </summary>
        public void Dispose()
        {
            _updateService.RemoveUpdateCallback(UpdateType.RawUpdate, ManualUpdate);
        }
    }
}
