/*
 * Runs one Sound Slider round, in which the child drags a sound (the blurt) onto the lane whose
 * letter matches it. Setup wires the board's correct and wrong callbacks to this class, and then
 * Play runs intro, gameplay and outro in order. Gameplay stays pending until OnCorrectAnswer
 * resolves `_roundGameplay`, so the round ends only on a correct match. Each wrong answer
 * escalates the feedback by attempt count, and the third wrong answer replays the mechanical
 * tutorial, which forces the correct answer. Analytics, inactivity prompts and the camera zoom are
 * driven from these steps.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    internal class SoundSliderRound : ISoundSliderRound
    {
        [Inject]
        private IWaitPromiseService _waitPromiseService;

        [Inject]
        private ISoundSliderAudioManager _audioManager;

        [Inject]
        private IHelpingHandService _helpingHand;

        [Inject]
        private ISoundSliderBlackFade _blackFade;

        [Inject]
        private ISoundSliderInactivityService _inactivityService;

        [Inject]
        private ISoundSliderLearningAnalyticsReporter _analyticsService;

        [Inject]
        private SoundSliderAudio _audioKeys;

        /// <summary>
        /// Every submitted answer, right or wrong, in the order given. Its count sets the feedback
        /// level, the analytics event type and Score.
        /// </summary>
        private List<SoundSliderAttemptData> _attempts = new List<SoundSliderAttemptData>();
        private Camera _camera;
        private List<ISoundSliderBlurt> _blurts;
        private ISoundSliderBlurt _blurt;
        private SoundSliderBoard _gameBoard;
        /// <summary>
        /// Created fresh in RoundGameplay. Only the last step of OnCorrectAnswer resolves it, which
        /// lets Play continue to the outro.
        /// </summary>
        private IPromise _roundGameplay;
        private bool _forceMechanicalTutorial;
        private bool _canSkipTeachingLetter;
        /// <summary>
        /// Camera pose that ZoomOut returns to. ZoomIn uses `_closeUpShot` but replaces its x with
        /// the target token's x.
        /// </summary>
        CameraShot _defaultShot = new CameraShot(new Vector3(0, 0.088f, -0.1418f), new Vector3(25.1f, 0, 0));
        CameraShot _closeUpShot = new CameraShot(new Vector3(0, -0.129f, 0.3f), new Vector3(0, 0, 0));

        private SoundSliderRoundDataPayload _roundData;
        private int _roundIndex;

        /// <summary>
        /// Returns 1 only when exactly one attempt is recorded. A correct first answer gives one
        /// attempt and scores 1; a wrong answer followed by a correct one gives two attempts and
        /// scores 0.
        /// </summary>
        public int Score => _attempts.Count == 1 ? 1 : 0;

        /// <summary>
        /// Must be called before Play. `blurts` must hold at least one element, because only the
        /// first is used as the playable blurt; an empty list throws here.
        /// </summary>
        public void Setup(int roundIndex, SoundSliderRoundDataPayload roundData, Camera camera, SoundSliderBoard gameBoard, List<ISoundSliderBlurt> blurts, bool forceMechanicalTutorial, bool canSkipTeachingLetter)
        {
            _roundIndex = roundIndex;
            _roundData = roundData;
            _camera = camera;

            _gameBoard = gameBoard;
            // Both handlers are assigned, not added, so they replace any handlers bound by an
            // earlier round on the same board.
            _gameBoard.OnRoundCorrect = OnCorrectAnswer;
            _gameBoard.OnRoundWrong = OnWrongAnswer;

            _blurts = blurts;
            _blurt = _blurts[0];

            _forceMechanicalTutorial = forceMechanicalTutorial;
            _canSkipTeachingLetter = canSkipTeachingLetter;

            _gameBoard.SetupRound(roundData, _blurt);
            _helpingHand.SetScaleOffset(new Vector3(0.45f, 0.45f, 0.45f));
        }

        /// <summary>
        /// Each step starts only after the previous step's promise resolves. The gameplay step
        /// resolves only after a correct answer.
        /// </summary>
        public IPromise Play() => PromiseUtilities.Sequence
        (
            RoundIntro,
            RoundGameplay,
            RoundOutro
        );

        private IPromise RoundIntro()
        {
            // Takes every letter in AllLetters, the target included, and reports them to analytics
            // together with the target letter.
            List<string> distratorLetters = new List<string>();
            foreach (LetterData data in _roundData.AllLetters)
            {
                distratorLetters.Add(data.Letter);
            }

            _analyticsService.StartRound(GameRoundType.SOUNDSLIDER, _roundIndex, _roundData.Target.Letter, distratorLetters);

            List<IPromise> promises = new List<IPromise>();

            // When the tutorial is forced, the general instruction is skipped, because
            // MechanicalTutorial gives its own spoken steps.
            if (!_forceMechanicalTutorial)
            {
                if (!_roundData.IsSoundSliderV2)
                {
                    promises.Add(_audioManager.PlayWithDelays(_audioKeys.DragTheSoundToTheLaneWithTheMatchingLetter).Then(() =>
                    {
                        // The inactivity prompt is armed only if the blurt still accepts input
                        // once the audio ends. It stays off when the tutorial has turned
                        // interactions off in the meantime.
                        if (_blurt.AllowInteractions)
                        {
                            _inactivityService.SetState(InactivityState.DragTheSoundToTheLaneWithTheMatchingLetter);
                        }
                    }));
                }
                else
                {
                    promises.Add(_audioManager.PlayWithDelays(_audioKeys.DragTheSoundToTheLaneWithTheMatchingLetters).Then(() =>
                    {
                        if (_blurt.AllowInteractions)
                        {
                            _inactivityService.SetState(InactivityState.DragTheSoundToTheLaneWithTheMatchingLetters);
                        }
                    }));
                }
            }

            promises.Add(_gameBoard.RoundIntro());
            _blurt.SetAsPlayableBlurt(_gameBoard.TrailParticle);

            // Blocks dragging before RoundGameplay starts the tutorial, so the child cannot answer
            // ahead of it.
            if (_forceMechanicalTutorial)
            {
                _blurt.AllowInteractions = false;
            }

            _gameBoard.ToggleTokensTappable(true);

            // Resolves once the board intro and any instruction audio have both finished.
            return PromiseUtilities.All(promises);
        }

        private IPromise RoundGameplay()
        {
            _roundGameplay = new Promise();

            if (_forceMechanicalTutorial)
            {
                // The tutorial's promise is not chained here. Gameplay still waits only on
                // `_roundGameplay`, which the correct answer forced at the tutorial's end
                // resolves.
                MechanicalTutorial();
            }

            return _roundGameplay;
        }

        /// <summary>
        /// Scripted demonstration, also the final step of WrongAnswerFeedback3. The lines guarded
        /// by `_forceMechanicalTutorial` are skipped when it runs as wrong-answer feedback, because
        /// the child has already heard that part. The sequence resolves as soon as the correct
        /// answer is forced. It does not wait for the drag to finish.
        /// </summary>
        private IPromise MechanicalTutorial()
        {
            _blurt.AllowInteractions = false;
            _gameBoard.ToggleTokensTappable(false);

            // Placeholder only. It is replaced by the board's wiggle promise and later resolved to
            // stop the wiggle.
            IPromise wigglePromise = new Promise();

            return PromiseUtilities.Sequence(
                () =>
                {
                    return _waitPromiseService.Run(0.5f);
                },
                () =>
                {
                    return _audioManager.PlayWithDelays(_audioKeys.TapToHearThisSound);
                },
                () =>
                {
                    _inactivityService.SetState(InactivityState.TapToHearThisSound);
                    _helpingHand.Show(_blurt.CenterPosition, true);
                    // The sequence waits for the forced tap. Interactions are switched off again
                    // afterwards, so the tap cannot be followed by a free drag before the
                    // explanation.
                    return _blurt.ForceTap().Then(() =>
                    {
                        _blurt.AllowInteractions = false;
                        _inactivityService.CancelTimer();
                    });
                },
                () =>
                {
                    if (_forceMechanicalTutorial)
                    {
                        return _roundData.IsSoundSliderV2 ? _audioManager.PlayWithDelays(_audioKeys.ThatSoundHasMatchingLetters) : _audioManager.PlayWithDelays(_audioKeys.ThatSoundHasAMatchingLetter);
                    }

                    return Promise.Resolved();
                },
                () =>
                {
                    if (_forceMechanicalTutorial)
                    {
                        return _roundData.IsSoundSliderV2 ? _audioManager.PlayWithDelays(_audioKeys.LetsFindThem) : _audioManager.PlayWithDelays(_audioKeys.LetsFindIt);
                    }

                    return Promise.Resolved();
                },
                () =>
                {
                    wigglePromise = _gameBoard.WiggleTargetToken();
                    return Promise.Resolved();
                },
                () =>
                {
                    return _roundData.IsSoundSliderV2 ? 
                        _audioManager.PlayWithDelays(string.Format(_audioKeys.TheLettersXStandForTheSoundY, _blurt.Letter, _blurt.SoundId)) :
                        _audioManager.PlayWithDelays(string.Format(_audioKeys.LetterXStandsForTheSoundY, _blurt.Letter, _blurt.SoundId));
                },
                () =>
                {
                    // Resolving the promise the board returned ends the target token's wiggle once
                    // the explanation audio is done.
                    wigglePromise.Resolve();
                    return Promise.Resolved();
                },
                () =>
                {
                    // This prompt is not awaited, so the forced answer and re-enabled interactions
                    // start while it plays. The inactivity state is set afterwards only if the
                    // blurt can still be dragged.
                    _audioManager.Play(_audioKeys.DragTheSoundToThisLane).Then(() =>
                        {
                            if (_blurt.IsDraggableEnabled)
                            {
                                _inactivityService.SetState(InactivityState.DragTheSoundToThisLane);
                            }
                        });

                    _blurt.ForceCorrectAnswer(_gameBoard.TargetToken);
                    _blurt.AllowInteractions = true;
                    return Promise.Resolved();
                }
            );
        }

        /// <summary>
        /// The event type is computed before this attempt is added. A count of 3 means three wrong
        /// answers came first and the tutorial was replayed, so the answer is reported as
        /// MECHANICAL.
        /// </summary>
        private IPromise OnCorrectAnswer(SoundSliderToken token)
        {
            SubmitEvent.EventType type = SubmitEvent.EventType.ADAPTIVE;
            if (_forceMechanicalTutorial || _attempts.Count == 3)
            {
                type = SubmitEvent.EventType.MECHANICAL;
            }
            _analyticsService.Submit(true, type, token.Letter, _roundData.Target.Letter);

            AddAttempt(token);
            // Tapping is disabled so no further answer can arrive while the reward plays.
            _inactivityService.CancelTimer();

            _gameBoard.ToggleTokensTappable(false);
            ISoundSliderTile tile = null;

            return PromiseUtilities.Sequence
            (
                () =>
                {
                    _audioManager.Play(_audioKeys.SFX_CorrectAnswer);
                    tile = _gameBoard.TurnTargetTokenIntoTile();
                    return tile.Spawn();
                },
                () =>
                {
                    // After AddAttempt, a count of 1 means the first try was correct. Only then,
                    // and only if skipping is allowed, is the letter-teaching show-off skipped.
                    if (_canSkipTeachingLetter && _attempts.Count == 1)
                    {
                        return GoStraightToSlot(tile);
                    }
                    else
                    {
                        return ShowOffAtFront(tile);
                    }
                    
                },
                () =>
                {
                    // Lets the round's Play sequence move on to RoundOutro.
                    _roundGameplay.Resolve();
                    return Promise.Resolved();
                }
            );
        }

        /// <summary>
        /// The slot move is not awaited, so the step finishes when the praise audio ends.
        /// </summary>
        private IPromise GoStraightToSlot(ISoundSliderTile tile)
        {
            tile.GoToCorrectSlot(_gameBoard.GetFreeCorrectTokenSlot(), _gameBoard.SlotParticle);
            return _roundData.IsSoundSliderV2 ? _audioManager.PlayWithDelays(_audioKeys.GreatJobYouMatchedTheLettersAndSound) : _audioManager.PlayWithDelays(_audioKeys.GreatJobYouMatchedTheLetterAndSound);
        }

        /// <summary>
        /// Brings the tile up to the camera behind a dimming fade, shows its animal, chants its
        /// letter and reveals it, then either keeps or discards the tile.
        /// </summary>
        private IPromise ShowOffAtFront(ISoundSliderTile tile)
        {
            return PromiseUtilities.Sequence
            (
                () =>
                {
                    _blackFade.FadeTo(0.7f, 1f, 0.5f);
                    return tile.GoToCamera(_camera.transform);
                },
                () =>
                {
                    return _roundData.IsSoundSliderV2 ? tile.ShowAnimalV2(_gameBoard.SlotParticle) : tile.ShowAnimal();
                },
                () =>
                {
                    tile.PlayAnimalAnimation();
                    return _audioManager.PlayWithDelays(string.Format(_audioKeys.ChantX, tile.Letter));
                },
                () =>
                {
                    tile.ShowLetter();
                    return Promise.Resolved();
                },
                () =>
                {
                    return _roundData.IsSoundSliderV2 ? _audioManager.PlayWithDelays(_audioKeys.GreatJobYouMatchedTheLettersAndSound) : _audioManager.PlayWithDelays(_audioKeys.GreatJobYouMatchedTheLetterAndSound);
                },
                () =>
                {
                    if (_forceMechanicalTutorial)
                    {
                        return _audioManager.PlayWithDelays(_audioKeys.EveryTimeYouMakeACorrectMatchYouCollectALetterTile);
                    }

                    return Promise.Resolved();
                },
                () =>
                {
                    // A count of 1 here means a first-try success while skipping was not allowed.
                    // That tile is kept in a correct slot; tiles won after any wrong answer are
                    // sent away.
                    if (_attempts.Count == 1)
                    {
                        _blackFade.FadeTo(0, 0.35f, 0f);
                        tile.GoToCorrectSlot(_gameBoard.GetFreeCorrectTokenSlot(), _gameBoard.SlotParticle);
                    }
                    else
                    {
                        _blackFade.FadeTo(0f, 0.35f, 0.5f);
                        tile.GoAway();
                    }

                    return Promise.Resolved();
                },
                () =>
                {
                    return _audioManager.Play(_audioKeys.SFX_CorrectAnswer);
                }
            );
        }

        /// <summary>
        /// The type is chosen from the count before adding, as in OnCorrectAnswer. The count after
        /// adding picks the feedback level. For example, the third wrong answer makes the count 3
        /// and gives level 3, and any later wrong answer also falls to level 3.
        /// </summary>
        private IPromise OnWrongAnswer(SoundSliderToken token)
        {
            SubmitEvent.EventType type = SubmitEvent.EventType.ADAPTIVE;
            if (_forceMechanicalTutorial || _attempts.Count == 3)
            {
                type = SubmitEvent.EventType.MECHANICAL;
            }
            _analyticsService.Submit(false, type, token.Letter, _roundData.Target.Letter);
           
            _inactivityService.CancelTimer();

            // Input is locked for the length of the feedback. The last step of each feedback path
            // unlocks it.
            _blurt.AllowInteractions = false;
            _gameBoard.ToggleTokensTappable(false);
            AddAttempt(token);

            if (_attempts.Count == 1)
            {
                return WrongAnswerFeedback1();
            }
            else if (_attempts.Count == 2)
            {
                return WrongAnswerFeedback2();
            }
            else
            {
                return WrongAnswerFeedback3();
            }
        }

        private IPromise WrongAnswerFeedback1()
        {
            _analyticsService.Feedback("WAF_UhOh", 1);

            return PromiseUtilities.Sequence
            (
                () =>
                {
                    return _waitPromiseService.Run(0.35f);
                },
                () =>
                {
                    return _audioManager.PlayWithDelays(_audioKeys.UhOh);
                },
                () =>
                {
                    return _roundData.IsSoundSliderV2 ? _audioManager.PlayWithDelays(string.Format(_audioKeys.FindTheLettersThatMatchTheSoundX, _blurt.SoundId)) : _audioManager.PlayWithDelays(string.Format(_audioKeys.FindTheLetterThatMatchesTheSoundX, _blurt.SoundId));
                },
                () =>
                {
                    // The slide is returned to its start while "try again" plays, so the next drag
                    // begins from the usual spot.
                    _blurt.ReturnSlideToStart();
                    return _audioManager.PlayWithDelays(_audioKeys.TryAgain);
                },
                () =>
                {
                    _blurt.AllowInteractions = true;
                    _gameBoard.ToggleTokensTappable(true);
                    // The inactivity prompt is re-armed with the blurt's sound so that idle time
                    // repeats the find-the-letter hint.
                    if (!_roundData.IsSoundSliderV2)
                    {
                        _inactivityService.SetState(InactivityState.FindTheLetterThatMatchesTheSoundX, _blurt.SoundId);
                    }
                    else
                    {
                        _inactivityService.SetState(InactivityState.FindTheLettersThatMatchTheSoundX, _blurt.SoundId);
                    }

                    return Promise.Resolved();
                }
            );
        }

        /// <summary>
        /// Same flow as level 1, with an extra reminder of the blurt's letter before the hint.
        /// </summary>
        private IPromise WrongAnswerFeedback2()
        {
            _analyticsService.Feedback("WAF_OopsTryAgain", 2);

            return PromiseUtilities.Sequence
            (
                () =>
                {
                    return _waitPromiseService.Run(0.35f);
                },
                () =>
                {
                    return _audioManager.PlayWithDelays(_audioKeys.OopsTryAgain);
                },
                () =>
                {
                    return _audioManager.PlayWithDelays(string.Format(_audioKeys.RememberX, _blurt.Letter));
                },
                () =>
                {
                    return _roundData.IsSoundSliderV2 ? _audioManager.PlayWithDelays(string.Format(_audioKeys.FindTheLettersThatMatchTheSoundX, _blurt.SoundId)) : _audioManager.PlayWithDelays(string.Format(_audioKeys.FindTheLetterThatMatchesTheSoundX, _blurt.SoundId));
                },
                () =>
                {
                    _blurt.ReturnSlideToStart();
                    return _audioManager.PlayWithDelays(_audioKeys.TryAgain);
                },
                () =>
                {
                    _blurt.AllowInteractions = true;
                    _gameBoard.ToggleTokensTappable(true);
                    if (!_roundData.IsSoundSliderV2)
                    {
                        _inactivityService.SetState(InactivityState.FindTheLetterThatMatchesTheSoundX, _blurt.SoundId);
                    }
                    else
                    {
                        _inactivityService.SetState(InactivityState.FindTheLettersThatMatchTheSoundX, _blurt.SoundId);
                    }

                    return Promise.Resolved();
                }
            );
        }

        /// <summary>
        /// Zooms the camera in on the target token, shows its animal, restates the letter-sound
        /// pair and chants it. It then zooms back out and finishes with MechanicalTutorial, which
        /// forces the correct answer.
        /// </summary>
        private IPromise WrongAnswerFeedback3()
        {
            _analyticsService.Feedback("WAF_UhOhLetsDoThisTogether", 3);

            // Placeholder, replaced by the board's wiggle promise and then resolved to stop the
            // wiggle after the chant.
            IPromise wigglePromise = new Promise();

            return PromiseUtilities.Sequence
            (
                () =>
                {
                    return _waitPromiseService.Run(0.35f);
                },
                () =>
                {
                    return _audioManager.PlayWithDelays(_audioKeys.UhOhLetsDoThisTogether);
                },
                () =>
                {
                    _blurt.ReturnSlideToStart();
                    return Promise.Resolved();
                },
                ZoomIn,
                _gameBoard.TargetToken.ShowAnimal,
                () =>
                {
                    wigglePromise = _gameBoard.WiggleTargetToken();
                    return Promise.Resolved();
                },
                () =>
                {
                    return _audioManager.PlayWithDelays(string.Format(_audioKeys.RememberXStandsForY, _blurt.Letter, _blurt.SoundId));
                },
                () =>
                {
                    _gameBoard.TargetToken.ToggleAnimalAnimation(true);
                    return _audioManager.PlayWithDelays(string.Format(_audioKeys.ChantX, _blurt.Letter));
                },
                () =>
                {
                    _gameBoard.TargetToken.ToggleAnimalAnimation(false);
                    wigglePromise.Resolve();
                    return Promise.Resolved();
                },
                ZoomOut,
                MechanicalTutorial
            );
        }

        private IPromise RoundOutro()
        {
            // Removes the correct-answer handler before the board's outro runs.
            _gameBoard.OnRoundCorrect -= OnCorrectAnswer;
            return _gameBoard.RoundOutro(_blurts).Then(() => 
            {
                // The first flag is true only on a first-try success. The second is true when any
                // wrong answer occurred or the tutorial was forced.
                _analyticsService.EndRound(Score == 1, _attempts.Count > 1 || _forceMechanicalTutorial, _attempts.Count);
            });
        }

        private IPromise ZoomIn()
        {
            float duration = 1.5f;

            Vector3 pos = _closeUpShot.Position;
            pos.x = _gameBoard.TargetToken.transform.position.x;
            // The camera's Animator is turned off so it cannot override the tweened position and
            // rotation. ZoomOut leaves it off.
            _camera.GetComponent<Animator>().enabled = false;
            _camera.transform.DOLocalMove(pos, duration, false).SetEase(Ease.InOutQuad);

            _camera.transform.DORotate(_closeUpShot.Rotation, duration).SetEase(Ease.InOutQuad);

            // Completion is timed by a wait of the same 1.5 s as the tweens, not by the tweens
            // themselves.
            return _waitPromiseService.Run(duration);
        }

        private IPromise ZoomOut()
        {
            float duration = 1.5f;
            _camera.GetComponent<Animator>().enabled = false;
            // Tweens back to the default pose over the same duration, then waits 1.5 s before the
            // sequence continues.
            _camera.transform.DOLocalMove(_defaultShot.Position, duration).SetEase(Ease.InOutQuad);
            _camera.transform.DORotate(_defaultShot.Rotation, duration).SetEase(Ease.InOutQuad);

            return _waitPromiseService.Run(duration);
        }

        private void AddAttempt(SoundSliderToken token)
        {
            _attempts.Add(new SoundSliderAttemptData(token));
        }

        public SoundSliderRoundSummary GetSummary()
        {
            // Passes the `_attempts` list itself together with the round's target key.
            return new SoundSliderRoundSummary(_roundData.TargetKey, _attempts);
        }
    }
}
