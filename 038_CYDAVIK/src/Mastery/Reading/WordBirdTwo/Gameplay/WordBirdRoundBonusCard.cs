/*
 * Runs a bonus round in which the player builds no word and only taps the submit button. The tap
 * is recorded and reported as a correct attempt with the word "bonus", and then a tile is animated
 * onto the score tree. RoundGameplay returns `_onRoundCompletePromise`, and either OnSubmitPressed
 * or ForceEnd resolves it. ForceEnd sets `_skipBool`, which each later stage checks so it can
 * return at once. On a skip, RoundCleanup places the tile and resets the scene directly instead of
 * playing the outro.
 */
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Audio;
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Cuckoo;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay
{
    internal class WordBirdRoundBonusCard :WordBirdRoundBase
    {
        /// <summary>
        /// There is only one state, so CheckAndSetInactivityState always picks TapSubmitButton, but
        /// InterruptInactivity and InactivityCallback still branch on it.
        /// </summary>
        private enum InactivityState
        {
            TapSubmitButton
        }
        
        /// <summary>
        /// Used both as the recorded attempt and as the single option and answer sent to analytics.
        /// </summary>
        private const string _bonusWord = "bonus";

        /// <summary>
        /// Stays null during normal play and is set only by ForceEnd, where IsSkipped is true.
        /// RoundGameplay tests only for null, while the other stages test IsSkipped.
        /// </summary>
        private SkipBool _skipBool;
        
        /// <summary>
        /// Keeps the running timeline promises so ForceEnd can tell whether each timeline is still
        /// playing and skip it to its end.
        /// </summary>
        private IPromise _onPresentTileToScreenOutroTimelineCompletePromise;
        private IPromise _onPlaceTileOnScoreTreeTimelineCompletePromise;

        private InactivityState _inactivityState;
        
        /// <summary>
        /// Clears the pendulum promise and callback, so the pendulum does not gate this round. It
        /// then creates a tile with a new, empty model under the discarded-tile parent, and that
        /// tile is the one later delivered to the score tree.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            _onPendulumPressedPromise = null;
            _birdHouseController.SetupPendulumCallback(null);

            ITileModel tileModel = new TileModel();
            ITileController tileController = _tileFactory.Create(Vector3.zero, 4, tileModel, _elkoninBoxController.View.DiscardedTileParent);

            _tileForScoreTree = tileController;
        }

        /// <summary>
        /// Sets the skip flag first so that any stage running after this call returns early. Only
        /// timelines whose promise exists and is still unresolved are skipped to their end.
        /// </summary>
        public override void ForceEnd()
        {
            _skipBool = new SkipBool
            {
                IsSkipped = true
            };
            
            if (_onCommonRoundIntroCompletePromise != null && _onCommonRoundIntroCompletePromise.State != PromiseState.Resolved)
            {
                _timelineManager.SkipTimelineToEnd(WordBirdConstants.TimelineKeys.BonusTileArrival);
            }
            
            if (_onPresentTileToScreenOutroTimelineCompletePromise != null && _onPresentTileToScreenOutroTimelineCompletePromise.State != PromiseState.Resolved)
            {
                _timelineManager.SkipTimelineToEnd(WordBirdConstants.TimelineKeys.BonusTilePresentedToScreen);
            }
            
            if (_onPlaceTileOnScoreTreeTimelineCompletePromise != null && _onPlaceTileOnScoreTreeTimelineCompletePromise.State != PromiseState.Resolved)
            {
                _timelineManager.SkipTimelineToEnd(WordBirdConstants.TimelineKeys.BonusTileDeliveryToScoreScreen);
            }
            
            SetTileIdleBreakSequencePromise(_tileForScoreTree, false);
            _chickadeeController.ToggleChickadeeIdleBreaks(false);

            // Resolves only while the promise is pending, because OnSubmitPressed may already have
            // resolved it. Resolving it lets the promise returned by RoundGameplay complete.
            if (_onRoundCompletePromise != null && _onRoundCompletePromise.State != PromiseState.Resolved)
            {
                _onRoundCompletePromise.Resolve();
            }
        }

        /// <summary>
        /// A tap on the chickadee resets the inactivity prompts and plays the bonus line instead of
        /// any word hint.
        /// </summary>
        protected override void OnChickadeePressed()
        {
            InterruptInactivity();
            _audioManager.Play(ChickadeeSoundKeys.Bonus);
        }

        /// <summary>
        /// No pendulum press is awaited here, so the round's analytics start is reported and the
        /// wait resolves immediately.
        /// </summary>
        protected override IPromise PendulumWait()
        {
            _learningAnalyticsReporter.StartRound(_roundManager.CurrentRoundIndex, _roundManager.GetCurrentRoundData());
            
            return Promise.Resolved();
        }

        /// <summary>
        /// The arrival timeline's promise is kept in `_onCommonRoundIntroCompletePromise` so
        /// ForceEnd can skip it.
        /// </summary>
        protected override IPromise RoundIntro()
        {
            if (_skipBool != null && _skipBool.IsSkipped)
            {
                return Promise.Resolved();
            }
            
            _onCommonRoundIntroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.BonusTileArrival);
            return _onCommonRoundIntroCompletePromise;
        }

        /// <summary>
        /// Interaction, hints and idle breaks are enabled only when the round was never
        /// force-ended. Either way, the returned promise completes when submit is pressed or
        /// ForceEnd resolves it.
        /// </summary>
        protected override IPromise RoundGameplay()
        {
            if (_skipBool == null)
            {
                _chickadeeController.ToggleChickadeeInteractivity(true);
                _birdHouseController.ToggleSubmitButtonInteractivity(true);

                // The state is set before the feedback callback is registered, so the first
                // inactivity prompt is the tap-the-checkmark line.
                CheckAndSetInactivityState();

                _inactivityService.SetupFeedbackCallback(InactivityCallback);
                _helpingHandService.Show(_birdHouseController.View.SubmitButtonHelpingHandPos.position);
                // Resets the tile's animator before its idle-break sequence is started.
                _tileForScoreTree.View.TileAnimator.SetTrigger(WordBirdAnimationData.WordBirdTileAnimationTriggers.Reset.ToString());

                SetTileIdleBreakSequencePromise(_tileForScoreTree, true);
                _chickadeeController.ToggleChickadeeIdleBreaks(true);
            }
            
            return _onRoundCompletePromise;
        }

        /// <summary>
        /// Disabling the submit button keeps a second tap from adding another attempt. The attempt
        /// is reported as a correct auto-click, and resolving the round promise ends RoundGameplay.
        /// </summary>
        protected override void OnSubmitPressed()
        {
            _numAnswerAttempts++;
            _helpingHandService.Hide();
            InterruptInactivity();
            _birdHouseController.ToggleSubmitButtonInteractivity(false);
            
            WordBirdAttemptDataPayload attempt = new WordBirdAttemptDataPayload
            {
                AttemptedWord = _bonusWord
            };
            _scoreDataPayload.Attempts.Add(attempt);
            _learningAnalyticsReporter.Submit(true, SubmitEvent.EventType.AutoClick, new[] {_bonusWord}, _bonusWord);
            _onRoundCompletePromise.Resolve();
        }

        /// <summary>
        /// Stops idle breaks, pauses the inactivity timer and hides hints before the sequence
        /// starts. Each of the five steps rechecks the skip flag, because ForceEnd may arrive
        /// partway through the sequence.
        /// </summary>
        protected override IPromise RoundOutro()
        {
            if (_skipBool != null && _skipBool.IsSkipped)
            {
                return Promise.Resolved();
            }
            
            SetTileIdleBreakSequencePromise(_tileForScoreTree, false);
            _chickadeeController.ToggleChickadeeIdleBreaks(false);
            _inactivityService.PauseTimer(true);
            _helpingHandService.Hide();
            _chickadeeController.ToggleChickadeeInteractivity(false);
            return Utilities.PromiseUtilities.Sequence(
                () =>
                {
                    if (_skipBool != null && _skipBool.IsSkipped)
                    {
                        return Promise.Resolved();
                    }
                    
                    // The tile celebrates with two sounds, followed by
                    // `_waitPromiseService.Run(1)` before the presentation timeline starts.
                    _tileForScoreTree.View.TileAnimator.SetBool(WordBirdAnimationData.WordBirdTileAnimationBools.Celebrate.ToString(), true);
                    _audioManager.Play(SoundEffects.CafbTileDance);
                    _audioManager.Play(SoundEffects.TileSingleYay);
                    return _waitPromiseService.Run(1);
                },
                () =>
                {
                    if (_skipBool != null && _skipBool.IsSkipped)
                    {
                        return Promise.Resolved();
                    }
                    
                    // Stored so ForceEnd can skip this timeline while it is still playing.
                    _onPresentTileToScreenOutroTimelineCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.BonusTilePresentedToScreen);
                    return _onPresentTileToScreenOutroTimelineCompletePromise;
                },
                () =>
                {  
                    if (_skipBool != null && _skipBool.IsSkipped)
                    {
                        return Promise.Resolved();
                    }
                    
                    // The score tree is shown before the delivery timeline plays, which moves the
                    // tile onto it.
                    _worldController.ToggleScoreTree(true);
                    return Promise.Resolved();
                },
                () =>
                {
                    if (_skipBool != null && _skipBool.IsSkipped)
                    {
                        return Promise.Resolved();
                    }
                    
                    _onPlaceTileOnScoreTreeTimelineCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.BonusTileDeliveryToScoreScreen);
                    return _onPlaceTileOnScoreTreeTimelineCompletePromise;
                },
                () =>
                {
                    if (_skipBool != null && _skipBool.IsSkipped)
                    {
                        return Promise.Resolved();
                    }
                    
                    _scoreTreeController.AddTileToScoreTree(_tileForScoreTree);

                    // When the tree is not yet complete, the tree is hidden and the camera snaps
                    // to PulledOut, since the crossfade time is 0. A completed tree is left as it
                    // is.
                    if (!_scoreTreeController.DidCompleteScoreTree())
                    {
                        _worldController.ToggleScoreTree(false);
                        _worldController.View.WorldCameraAnimator.SetBool(WordBirdAnimationData.WorldCameraAnimationBools.In.ToString(), false);
                        _worldController.View.WorldCameraAnimator.CrossFadeInFixedTime(WordBirdAnimationData.WorldCameraAnimationStates.PulledOut.ToString(), 0);
                    }
                    
                    return Promise.Resolved();
                }
            );
        }

        /// <summary>
        /// On a forced end, this does what the skipped outro would have done: it adds the tile,
        /// hides the tree, pulls the camera out, moves the cuckoo out of sight and idle, and closes
        /// the birdhouse doors instantly. Unlike the outro, it hides the tree whether or not the
        /// tree is complete. Base cleanup runs in both cases.
        /// </summary>
        protected override IPromise RoundCleanup()
        {
            if (_skipBool != null && _skipBool.IsSkipped)
            {
                // The tile can be null here if Setup never created it.
                if (_tileForScoreTree != null)
                {
                    _scoreTreeController.AddTileToScoreTree(_tileForScoreTree);
                }
                
                _worldController.ToggleScoreTree(false);
                _worldController.View.WorldCameraAnimator.SetBool(WordBirdAnimationData.WorldCameraAnimationBools.In.ToString(), false);
                _worldController.View.WorldCameraAnimator.CrossFadeInFixedTime(WordBirdAnimationData.WorldCameraAnimationStates.PulledOut.ToString(), 0);
                
                _cuckooController.View.RootObject.transform.position = _worldController.View.OutOfSightTransform.position;
                _cuckooController.View.CuckooAnimator.CrossFadeInFixedTime(WordBirdAnimationData.CuckooAnimationStates.Idle_In.ToString(), 0);
                _birdHouseController.View.BirdHouseAnimator.CrossFadeInFixedTime(WordBirdAnimationData.BirdHouseAnimationStates.DoorsClosed.ToString(), 0);
            }

            return base.RoundCleanup();
        }

        public override void CheckAndSetInactivityState()
        {
            _inactivityState = InactivityState.TapSubmitButton;
        }

        /// <summary>
        /// Stops any playing checkmark prompt and hides the helping hand, then restarts the
        /// inactivity timer so the next prompt waits a full interval.
        /// </summary>
        public override void InterruptInactivity()
        {
            if (_inactivityState == InactivityState.TapSubmitButton)
            {
                _audioManager.Stop(NarratorVo.TapTheCheckmark);
                _helpingHandService.Hide();
            }
            
            _inactivityService.RestartTimer();
        }
        
        /// <summary>
        /// Returns the narration's promise, so the inactivity service receives the promise of the
        /// prompt line it asked for.
        /// </summary>
        protected override IPromise InactivityCallback()
        {
            if (_inactivityState == InactivityState.TapSubmitButton)
            {
                return _audioManager.Play(NarratorVo.TapTheCheckmark);
            }

            return base.InactivityCallback();
        }

        /// <summary>
        /// Returns null when no tile exists, for example before Setup has run, and otherwise
        /// returns the tile's root transform.
        /// </summary>
        public override Transform GetTileTransformForScoreTree()
        {
            if (_tileForScoreTree == null)
            {
                return null;
            }
            
            return _tileForScoreTree.View.RootObject.transform;
        }
        
        /// <summary>
        /// Follows the same null rule as GetTileTransformForScoreTree.
        /// </summary>
        public override Animator GetTileAnimatorForScoreTree()
        {
            if (_tileForScoreTree == null)
            {
                return null;
            }
            
            return _tileForScoreTree.View.TileAnimator;
        }
    }
}
