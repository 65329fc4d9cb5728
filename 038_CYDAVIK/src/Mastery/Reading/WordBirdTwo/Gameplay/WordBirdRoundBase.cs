/*
 * Runs one round of a word-building reading game. The player presses a pendulum, drags letter
 * tiles into a tray of slots, and submits the word. The round then shows either a celebration that
 * adds a tile to a score tree or a retry sequence. Play chains five steps in order: pendulum wait,
 * intro, gameplay, outro and cleanup. Subclasses supply the gameplay step and build on the shared
 * helpers here for tile setup, drag input, answer checking and choosing narrator lines. Round
 * state lives in protected fields that Setup fills, the handlers and steps read, and RoundCleanup
 * resets, so Setup must run before Play in every round.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Audio;
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Chickadee;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Cuckoo;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay.Actions;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Inactivity;
using CYDAVIK.Mastery.Reading.WordBirdTwo.ScoreTree;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Timeline;
using DG.Tweening;
using TMPro;
using UnityEngine;
using BirdhouseSliderInteractivityState = CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse.BirdhouseSliderInteractivityState;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using VerticalAlignmentOptions = TMPro.VerticalAlignmentOptions;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay
{
    /// <summary>
    /// Base class for the concrete round types. Subclasses supply RoundGameplay, ForceEnd and
    /// CheckAndSetInactivityState, and they may override any virtual step or input handler.
    /// </summary>
    internal abstract class WordBirdRoundBase : IWordBirdRound
    {

        #region INJECTIONS
        /// <summary>
        /// These services are filled through the Inject attribute. The methods below read them
        /// without null checks, so none of them may be called before injection has run.
        /// </summary>
        [Inject] protected IWordBirdWorldController _worldController;
        [Inject] protected IBirdHouseController _birdHouseController;
        [Inject] protected IElkoninBoxController _elkoninBoxController;
        [Inject] protected IHelpingHandService _helpingHandService;
        [Inject] protected IWordBirdAudioManager _audioManager;
        [Inject] protected IWaitPromiseService _waitPromiseService;
        [Inject] protected ITileFactory _tileFactory;
        [Inject] protected IWordBirdLearningAnalyticsReporter _learningAnalyticsReporter;
        [Inject] protected IWordBirdInactivityService _inactivityService;
        [Inject] protected IGameCoroutineService _coroutineService;
        [Inject] protected ICuckooController _cuckooController;
        [Inject] protected IChickadeeController _chickadeeController;
        [Inject] protected IWordBirdRoundManager _roundManager;
        [Inject] protected IWordBirdScoreService _scoreService;
        [Inject] protected ITimelineManager _timelineManager;
        [Inject] protected IScoreTreeController _scoreTreeController;
        [Inject] protected IWordBirdTileAssetManager _tileAssetManager;
        #endregion
        
        #region MEMBERS
        /// <summary>
        /// Home slots for the draggable tiles. SetupTiles creates at most one tile per slot, and a
        /// tile's Model.Index picks its slot here when it is sent back from the tray or dropped on
        /// the ground.
        /// </summary>
        protected List<Transform> _draggableTileParents = new List<Transform>();
        /// <summary>
        /// Draggable tiles created by SetupTiles for this round. RoundCleanup destroys the ones
        /// that are not in the tray and then clears the list.
        /// </summary>
        protected List<ITileController> _draggableTiles = new List<ITileController>();
        /// <summary>
        /// Press state for each tile, kept from dragDown until dragUp or dragBegin. Entries are
        /// added with Dictionary.Add, so each press must be closed by one of those two events
        /// before the same tile is pressed again.
        /// </summary>
        protected Dictionary<ITileController, TileClickData> _tileClickStartData = new Dictionary<ITileController, TileClickData>();
        /// <summary>
        /// Records whether a press on a tile has become a real drag. It is set false on dragDown,
        /// set true on dragBegin for interactable tiles, and removed on dragEnd. CalculateFreeDrag
        /// indexes it directly, so the entry must exist by the time free-drag events arrive.
        /// </summary>
        protected Dictionary<ITileController, bool> _tileDragStarted = new Dictionary<ITileController, bool>();
        /// <summary>
        /// The running idle-break loop for each tile. A tile's presence in this dictionary is what
        /// keeps its loop re-arming, so removing the entry also stops the loop at its next check.
        /// </summary>
        protected Dictionary<ITileController, IPromise> _tileIdleBreakPromises = new Dictionary<ITileController, IPromise>();
        
        /// <summary>
        /// PendulumWait returns this promise and OnPendulumPressed resolves it, so the round cannot
        /// move past its first step until the pendulum is pressed. Setup creates a fresh one each
        /// round and RoundCleanup sets it to null.
        /// </summary>
        protected IPromise _onPendulumPressedPromise;
        /// <summary>
        /// Resolved by the base submit handler, or by CheckAnswerCorrectness when the submitted
        /// word matches.
        /// </summary>
        protected IPromise _onRoundCompletePromise;
        /// <summary>
        /// A narrator sequence that player input may cut short. While it is set and still
        /// unresolved, InterruptInactivity requests its cancel.
        /// </summary>
        protected IPromise _cancelableVoSequence;

        protected IPromise _onCommonRoundIntroCompletePromise;
        protected IPromise _onTileEntryRoundIntroCompletePromise;
        protected IPromise _onCafbRoundOutroCompletePromise;
        protected IPromise _onScoreTreeBaseRoundOutroCompletePromise;
        protected IPromise _onScoreTreeTileRoundOutroCompletePromise;

        /// <summary>
        /// The tray letters of the latest attempt, one string per slot, as returned by the tray
        /// controller.
        /// </summary>
        protected List<string> _attemptedWord = new List<string>();
        
        /// <summary>
        /// Set to true when any draggable tile created by SetupTiles has a size other than Small.
        /// RoundCleanup resets it.
        /// </summary>
        protected bool _hasMediumTiles;

        /// <summary>
        /// The number of submissions this round. A value of exactly 1 selects the first-attempt
        /// outro, the narrator feedback line and the game score point. Any other value selects the
        /// retry outro.
        /// </summary>
        protected int _numAnswerAttempts;
        /// <summary>
        /// The score record for the round: the target word plus one entry per attempt. RoundCleanup
        /// hands it to the score service.
        /// </summary>
        protected WordBirdRoundScoreDataPayload _scoreDataPayload;

        /// <summary>
        /// The merged tile shown to the score tree. Only CafbRoundOutro sets it, so on the retry
        /// path the two score-tree getters return null.
        /// </summary>
        protected ITileController _tileForScoreTree;
        #endregion

        #region IWordBirdRound

        public abstract void ForceEnd();
        protected abstract IPromise RoundGameplay();
        public abstract void CheckAndSetInactivityState();
        
        /// <summary>
        /// Prepares the round and must run before Play. It creates fresh promises so that promises
        /// resolved in the previous round are not reused. It hooks the pendulum, submit and
        /// chickadee callbacks and picks the draggable home slots by action: read uses the boss
        /// slots, bonus_card keeps whatever list the field already holds, and every other action
        /// uses the normal slots.
        /// </summary>
        public virtual void Setup()
        {
            _onPendulumPressedPromise = new Promise();
            _onRoundCompletePromise = new Promise();
            
            // These callbacks stay registered until RoundCleanup replaces them with null.
            _birdHouseController.SetupPendulumCallback(OnPendulumPressed);
            _birdHouseController.SetupSubmitButtonCallback(OnSubmitPressed);
            _chickadeeController.SetupChickadeeTapCallback(OnChickadeePressed);
            
            _cuckooController.AssignNewColor();
            
            RoundDataPayload currentRoundData = _roundManager.GetCurrentRoundData();
            
            switch (currentRoundData.Action)
            {
                case GameplayActionType.read:
                    _draggableTileParents = _birdHouseController.View.DraggableBossTileParentTransforms();
                    break;
                case GameplayActionType.bonus_card:
                    break;
                default:
                    _draggableTileParents = _birdHouseController.View.DraggableTileParentTransforms();
                    break;
            }
            
            // Resets the attempt count and starts a new score record holding the round word and an
            // empty attempt list, which AddAttemptedAnswer fills.
            _numAnswerAttempts = 0;
            _scoreDataPayload = new WordBirdRoundScoreDataPayload();
            _scoreDataPayload.Word = currentRoundData.Word;
            _scoreDataPayload.Attempts = new List<WordBirdAttemptDataPayload>();
        }
        
        /// <summary>
        /// Builds the whole round as one promise sequence and returns it. RoundGameplay is the
        /// subclass's part, and the outro is only built once it resolves. Each entry is a method
        /// group, so a step's work and its promise are created only when the sequence calls that
        /// entry.
        /// </summary>
        public IPromise Play()
        {
            List<Func<IPromise>> roundList = new List<Func<IPromise>>
            {
                PendulumWait,
                RoundIntro,
                RoundGameplay,
                RoundOutro,
                RoundCleanup,
            };

            return PromiseUtilities.Sequence(roundList);
        }
        
        public List<ITileController> GetDraggableTiles => _draggableTiles;
        
        /// <summary>
        /// Returns null until CafbRoundOutro has picked the merged tile, and again after cleanup.
        /// </summary>
        public virtual Transform GetTileTransformForScoreTree()
        {
            if (_tileForScoreTree == null)
            {
                return null;
            }

            return _tileForScoreTree.View.RootObject.transform;
        }

        public virtual Animator GetTileAnimatorForScoreTree()
        {
            if (_tileForScoreTree == null)
            {
                return null;
            }

            return _tileForScoreTree.View.TileAnimator;
        }
        
        #endregion

        #region IRound

        /// <summary>
        /// Opens the round with only the pendulum taking input. Submit and the chickadee are locked
        /// and analytics records the round start. The returned promise stays pending until the
        /// pendulum callback resolves it.
        /// </summary>
        protected virtual IPromise PendulumWait()
        {
            _birdHouseController.TogglePendulumInteractivity(true);
            _birdHouseController.ToggleSubmitButtonInteractivity(false);
            _chickadeeController.ToggleChickadeeInteractivity(false);
            _learningAnalyticsReporter.StartRound(_roundManager.CurrentRoundIndex, _roundManager.GetCurrentRoundData());
            return _onPendulumPressedPromise;
        }
        
        /// <summary>
        /// Counts as player input: it cuts any cancelable narration and restarts the inactivity
        /// timer. It then hides the hint hand and releases PendulumWait.
        /// </summary>
        private void OnPendulumPressed()
        {
            InterruptInactivity();
            _helpingHandService.Hide();
            _onPendulumPressedPromise.Resolve();
        }

        /// <summary>
        /// The base intro pauses the inactivity timer and locks the pendulum so it cannot be
        /// pressed again during the round. It resolves at once, and any animation is left to
        /// overrides.
        /// </summary>
        protected virtual IPromise RoundIntro()
        {
            _inactivityService.PauseTimer(true);
            _helpingHandService.Hide();
            _birdHouseController.TogglePendulumInteractivity(false);
            return Promise.Resolved();
        }

        /// <summary>
        /// In the base class a submit ends gameplay at once, without checking the tray.
        /// </summary>
        protected virtual void OnSubmitPressed()
        {
            _helpingHandService.Hide();
            _onRoundCompletePromise.Resolve();
        }

        /// <summary>
        /// Counts one attempt, copies the tray word and stores the letters joined into one string,
        /// so a tray of "c", "a", "t" is recorded as "cat". It must run before
        /// CheckAnswerCorrectness, which reads the entry appended here.
        /// </summary>
        protected void AddAttemptedAnswer()
        {
            _numAnswerAttempts++;
            _attemptedWord = new List<string>(_elkoninBoxController.GetTileTrayWord());
            
            string attemptedString = "";
            foreach (string letter in _attemptedWord)
            {
                attemptedString = attemptedString + letter;
            }
            
            WordBirdAttemptDataPayload wordBirdAttemptDataPayload = new WordBirdAttemptDataPayload
            {
                AttemptedWord = attemptedString
            };
            
            _scoreDataPayload.Attempts.Add(wordBirdAttemptDataPayload);
        }

        /// <summary>
        /// Compares the latest stored attempt with the round word. A match resolves the
        /// round-complete promise. A mismatch plays the wrong-answer feedback and then the resume
        /// hook for this attempt count. The sequence is started but not returned, so the caller
        /// continues while it plays.
        /// </summary>
        protected void CheckAnswerCorrectness()
        {
            List<Func<IPromise>> answerCheckSequenceLists = new List<Func<IPromise>>();
            
            string correctWord = _roundManager.GetCurrentRoundData().Word;
        
            string[] tray = _elkoninBoxController.GetTileTrayWord();
            
            int index = _scoreDataPayload.Attempts.Count;
            // Attempts must not be empty here, since the last entry is read at Count minus 1.
            string actualWord = _scoreDataPayload.Attempts[index - 1].AttemptedWord;
            // The analytics event type depends only on the attempt count: "correct" for the first
            // attempt and "incorrect" after it. The isCorrect value passed alongside it carries
            // the result of the word comparison.
            SubmitEvent.EventType submitEventType = _numAnswerAttempts == 1 ? SubmitEvent.EventType.correct : SubmitEvent.EventType.incorrect;
            bool isCorrect = actualWord == correctWord;
            
            _learningAnalyticsReporter.Submit(isCorrect, submitEventType, tray, correctWord);
            
            if (isCorrect)
            {
                answerCheckSequenceLists.Add(()=>
                {
                    _onRoundCompletePromise.Resolve();
                    return Promise.Resolved();
                });
            }
            else
            {
                answerCheckSequenceLists.Add(PlayWafbSequence);
                answerCheckSequenceLists.Add(ResumeGameplay);
            }
            
            PromiseUtilities.Sequence(answerCheckSequenceLists);
        }

        /// <summary>
        /// Builds one step per blending rule in the round data, with a 0.25 s pause after each. The
        /// slider is rewound between rules when the finished rule used it. For example, with three
        /// rules where only the second uses the slider, the steps are: play 0, wait, play 1,
        /// rewind, wait, play 2, wait. The last rule is never followed by a rewind, even if it used
        /// the slider.
        /// </summary>
        protected virtual IPromise SoundBlendingSequence()
        {
            RoundDataPayload roundData = _roundManager.GetCurrentRoundData();
            
            List<Func<IPromise>> blendingSequenceList = new List<Func<IPromise>>();
            
            for (int i = 0; i < roundData.WordBlendingSequence.Count; i++)
            {
                // Each lambda captures this per-iteration copy, so when the sequence runs later it
                // sees this iteration's rule and not the loop's final value.
                int iCopy = i;
                
                WordBlendingRule sequence = roundData.WordBlendingSequence[iCopy];
                
                blendingSequenceList.Add(() =>
                {
                    return _elkoninBoxController.PlayBlendingSequence(sequence);
                });
                
                if (sequence.UseSlider && i + 1 < roundData.WordBlendingSequence.Count)
                {
                    blendingSequenceList.Add(() =>
                    {
                        // The tray stops reacting to the slider while the slider rewinds for the
                        // next rule.
                        _elkoninBoxController.ToggleSliderTrayResponse(false);
                        return _elkoninBoxController.RewindSliderForBlendingSequence();
                    });
                }
                
                blendingSequenceList.Add(()=>
                {
                    return _waitPromiseService.Run(0.25f);
                });
            }

            return PromiseUtilities.Sequence(blendingSequenceList);
        }

        /// <summary>
        /// Plays the wrong-answer feedback. The tray and expected-answer lists are read when this
        /// method is called, before the tray is emptied in a later step, so every step still refers
        /// to the submitted tiles. The steps are: lock input and read the tray sound by sound; the
        /// chickadee reacts; the tiles react together with a group sound; the tray empties; a
        /// pause; the hatch closes if tiles fell through; and the narrator line plays, on the first
        /// attempt only.
        /// </summary>
        protected virtual IPromise PlayWafbSequence()
        {
            List<ITileController> tileTray = _elkoninBoxController.GetAllTilesInTray();
            
            List<ITileController> tileExpectedList = _elkoninBoxController.GetCorrectAnswerTiles();
            
            List<Func<IPromise>> wafbSequenceList = new List<Func<IPromise>>();
        
            wafbSequenceList.Add(()=>
            {
                // Restarting and then pausing leaves the inactivity timer at its start, stopped
                // until gameplay resumes it.
                _inactivityService.RestartTimer();
                _inactivityService.PauseTimer(true);
                
                _birdHouseController.SetSliderInteractivityState(BirdhouseSliderInteractivityState.NoInteraction);
                ToggleDraggableTilesInteractivity(false);
                _elkoninBoxController.ToggleTrayTileInteractivity(false);
                _chickadeeController.ToggleChickadeeInteractivity(false);
                
                // Turns off the light effect of every slot, indexed 0 up to the tray count.
                for (int i = 0; i < tileTray.Count; i++)
                {
                    _elkoninBoxController.ToggleTrayLightVfx(i, false);
                }
                
                // Reads every tray tile sound by sound without the slider. The end index is the
                // slot count, for example 3 for a three-slot tray.
                WordBlendingRule blendingRule = new WordBlendingRule();
                blendingRule.WordBlendingStyle = WordBlendingStyle.PhonemeReading;
                blendingRule.SliderEndIndex = tileTray.Count;
                blendingRule.UseSlider = false;
                
                return _elkoninBoxController.PlayBlendingSequence(blendingRule);
            });
            
            wafbSequenceList.Add(()=>
            {
                _chickadeeController.View.ChickadeeAnimator.SetTrigger(WordBirdAnimationData.ChickadeeAnimationTriggers.NuhUh.ToString());
                return _audioManager.Play(ChickadeeSoundKeys.Uhhunh);
            });
            
            wafbSequenceList.Add(() =>
            {
                // The emotion sequence below is started but not returned. Its 1.2 s wait and the
                // tile animations therefore run alongside the group sound, which also starts after
                // a 1.2 s delay. This step finishes when that group sound finishes.
                _audioManager.PlayWithDelays(SoundEffects.WafbWrong, "", 0f, 0.25f);
                
                List<Func<IPromise>> wafbEmotionSequenceList = new List<Func<IPromise>>();
                
                wafbEmotionSequenceList.Add(()=>
                {
                    return _waitPromiseService.Run(1.2f);
                });
                
                wafbEmotionSequenceList.Add(()=>
                {
                    // Animate all of the draggable tiles in the scene, whether or not they're in the tray.
                    foreach (ITileController tile in _draggableTiles)
                    {
                        tile.View.TileAnimator.SetTrigger(WordBirdAnimationData.WordBirdTileAnimationTriggers.Disappointed.ToString());
                    }
                    
                    // Tiles preset in the tray are not in the draggable list, so they are
                    // triggered here as well.
                    foreach (ITileController tileController in tileTray)
                    {
                        Animator tileAnimator = tileController.View.TileAnimator;
                        tileAnimator.SetTrigger(WordBirdAnimationData.WordBirdTileAnimationTriggers.Disappointed.ToString());
                    }
                    
                    return Promise.Resolved();
                });
                
                PromiseUtilities.Sequence(wafbEmotionSequenceList);
                
                return _audioManager.PlayWithDelays(SoundEffects.WafbGroupAww, "", 1.2f, 0.25f);
            });
            
            // This is decided now, while the tray still holds the submitted tiles. The hatch opens
            // only if at least one submitted tile is not among the correct answer tiles. If every
            // correct tile was placed but in the wrong order, no hatch opens, but the tray is
            // still emptied.
            bool hasTileToDiscard = false;
            
            foreach (ITileController tileController in tileTray)
            {
                if (!tileExpectedList.Contains(tileController))
                {
                    hasTileToDiscard = true;
                    break;
                }
            }
            
            wafbSequenceList.Add(()=>
            {
                if (hasTileToDiscard)
                {
                    _birdHouseController.View.BirdHouseAnimator.SetBool(WordBirdAnimationData.BirdHouseAnimationBools.Hatch_Open.ToString(), true);
                }
                
                // The tray empties whether or not the hatch opened. The step ends when the fall
                // sound ends.
                _elkoninBoxController.EmptyTray();
                return _audioManager.Play(SoundEffects.TileFallHatch);
            });
            
            wafbSequenceList.Add(()=>
            {
                return _waitPromiseService.Run(0.5f);
            });
            
            if (hasTileToDiscard)
            {
                wafbSequenceList.Add(()=>
                {
                    _birdHouseController.View.BirdHouseAnimator.SetBool(WordBirdAnimationData.BirdHouseAnimationBools.Hatch_Open.ToString(), false);
                    return _audioManager.Play(SoundEffects.TileBinLand);
                });
            }
            
            // Tested when the list is built, not when the step runs. The narrator line and its
            // feedback analytics are added only after the first wrong attempt.
            if (_numAnswerAttempts == 1)
            {
                wafbSequenceList.Add(()=>
                {
                    _learningAnalyticsReporter.Feedback(NarratorVo.ThatDoesntSoundRight.ToString(), _numAnswerAttempts);
                    return _audioManager.Play(NarratorVo.ThatDoesntSoundRight);
                });
            }
            
            return PromiseUtilities.Sequence(wafbSequenceList);
        }
        
        /// <summary>
        /// Chooses the resume hook by attempt count: one attempt, or more than one. Both base hooks
        /// resolve at once and exist to be overridden.
        /// </summary>
        private IPromise ResumeGameplay()
        {
            if (_numAnswerAttempts == 1)
            {
                return ResumeGameplayWafb1();
            }

            return ResumeGameplayWafb2();
        }

        protected virtual IPromise ResumeGameplayWafb1()
        {
            return Promise.Resolved();
        }
        
        protected virtual IPromise ResumeGameplayWafb2()
        {
            return Promise.Resolved();
        }

        /// <summary>
        /// A chickadee tap counts as activity and replays the round word. A null or empty word
        /// plays nothing.
        /// </summary>
        protected virtual void OnChickadeePressed()
        {
            InterruptInactivity();
            
            string word = _roundManager.GetCurrentRoundData().Word;
            
            if (!string.IsNullOrEmpty(word))
            {
                _audioManager.Play(ChickadeeSoundKeys.Word, word);
            }
        }

        /// <summary>
        /// Locks all input and makes every draggable and tray tile non-interactable. It then runs
        /// these steps in order: blend the word's sounds, merge the tray into one tile, celebrate
        /// that tile with dance music and the word spoken, pause 0.75 s, and stop idle breaks. Last
        /// it branches: exactly one attempt goes to CafbRoundOutro and any other count goes to
        /// WafbRoundOutro.
        /// </summary>
        protected virtual IPromise RoundOutro()
        {
            _inactivityService.PauseTimer(true);

            _helpingHandService.Hide();
            _birdHouseController.ToggleAllInteractivity(false);
            _chickadeeController.ToggleChickadeeInteractivity(false);
            _elkoninBoxController.ToggleSliderTrayResponse(false);
            
            foreach (ITileController tileController in _draggableTiles)
            {
                if (tileController != null)
                {
                    tileController.Model.Interactable = false;
                }
            }
            
            // The tray list can hold null for empty slots, hence the null checks in the loops over
            // it.
            List<ITileController> tileTray = _elkoninBoxController.GetAllTilesInTray();

            foreach (ITileController tileController in tileTray)
            {
                if (tileController != null)
                {
                    tileController.Model.Interactable = false;
                }
            }
            
            List<Func<IPromise>> roundOutroSequenceList = new List<Func<IPromise>>();

            roundOutroSequenceList.Add(SoundBlendingSequence);

            // The word is read once here and captured by the celebration step.
            string word = _roundManager.GetCurrentRoundData().Word;
            
            roundOutroSequenceList.Add(() =>
            {
                // Clears the slot lights over the tray captured above, before the tiles merge.
                for (int i = 0; i < tileTray.Count; i++)
                {
                    _elkoninBoxController.ToggleTrayLightVfx(i, false);
                }
                
                return _elkoninBoxController.CreateMergedTile();
            });

            roundOutroSequenceList.Add(()=>
            {
                // Assumes CreateMergedTile has produced a merged tile at index 0.
                _elkoninBoxController.GetMergedTile(0).View.TileAnimator.SetBool(WordBirdAnimationData.WordBirdTileAnimationBools.Celebrate.ToString(), true);

                // The dance sound is not awaited. The step ends when the spoken word ends.
                _audioManager.Play(SoundEffects.CafbTileDance);
                return _audioManager.Play(WordSoundKeys.Exclamatory, word);
            });
            
            roundOutroSequenceList.Add(() =>
            {
                return _waitPromiseService.Run(0.75f);
            });
            
            // Stops every tile's idle-break loop and the chickadee's idle breaks before the final
            // outro, so no idle animation fires during it. RoundCleanup cancels any loop that is
            // started after this point.
            roundOutroSequenceList.Add(()=>
            {
                foreach (ITileController tileController in _draggableTiles)
                {
                    if (tileController != null)
                    {
                        SetTileIdleBreakSequencePromise(tileController, false);
                    }
                }
                
                foreach (ITileController tileController in tileTray)
                {
                    if (tileController != null)
                    {
                        SetTileIdleBreakSequencePromise(tileController, false);
                    }
                }
                
                _chickadeeController.ToggleChickadeeIdleBreaks(false);
                
                return Promise.Resolved();
            });
            
            if (_numAnswerAttempts == 1)
            {
                roundOutroSequenceList.Add(CafbRoundOutro);
            }
            else
            {
                roundOutroSequenceList.Add(WafbRoundOutro);
            }

            return PromiseUtilities.Sequence(roundOutroSequenceList);
        }

        /// <summary>
        /// The first-attempt outro. It stores the merged tile so the score-tree getters can return
        /// it, then runs the shared outro with that tile.
        /// </summary>
        protected virtual IPromise CafbRoundOutro()
        {
            _tileForScoreTree = _elkoninBoxController.GetMergedTile(0, true);
            
            return CafbRoundOutro(_tileForScoreTree);
        }
        
        /// <summary>
        /// Runs four steps. First, the leftover tiles hop away, the slider resets, the tile's back
        /// side is filled with letters, and the "presented to screen" timeline plays. Second, the
        /// score-tree drop timelines start, and the step waits for the one that places this round's
        /// tile. Third, it waits for the base drop timeline. Fourth, it adds the tile to the tree
        /// and, unless the tree is now complete, hides the tree again.
        /// </summary>
        protected virtual IPromise CafbRoundOutro(ITileController tileToPresentToScreen)
        {
            RoundDataPayload roundData = _roundManager.GetCurrentRoundData();
            List<ITileController> tileTray = _elkoninBoxController.GetAllTilesInTray();
            
            List<Func<IPromise>> sequenceList = new List<Func<IPromise>>();
            
            // Grab the interactable tiles: discard the leftovers by jumping them off screen, and reset the slider.
            sequenceList.Add(() =>
            {
                for(int i = 0; i < _draggableTiles.Count; i++)
                {
                    ITileController draggableTile = _draggableTiles[i];
                    
                    if (!tileTray.Contains(draggableTile))
                    {
                        // Only tiles not in the tray hop away. Leftovers at indices 0 and 1 use
                        // one hop animation and the rest use the other.
                        string triggerToSet = i < 2
                            ? WordBirdAnimationData.WordBirdTileAnimationTriggers.HopAway1.ToString()
                            : WordBirdAnimationData.WordBirdTileAnimationTriggers.HopAway3.ToString();
                        draggableTile.View.TileAnimator.SetTrigger(triggerToSet);
                    }
                }
                
                _birdHouseController.ResetSliderPosition();
                
                // Create a tile image of the correct answer for the score tree.
                List<string> lettersInTileImage = new List<string>();
                
                // A CorrectAnswer entry can hold more than one letter, so each entry is split into
                // single characters. For example, entries "sh", "i", "p" give s, h, i, p, and each
                // character becomes one animal letter.
                foreach (WordBirdTileData wbtd in _roundManager.GetCurrentRoundData().CorrectAnswer)
                {
                    string letters = wbtd.Letter;
                    foreach (char c in letters)
                    {
                        lettersInTileImage.Add(c.ToString());
                    }
                }
                
                CreateAnimalLetters(tileToPresentToScreen.View.BackSideParent, lettersInTileImage);

                string word = roundData.Word;

                TimelineMetadata timelineMetadataCafbScreen = new TimelineMetadata();
                timelineMetadataCafbScreen.MuteList = new List<string>();
                // The two tutorial actions add one VO name to the timeline's mute list and every
                // other action adds the other, so exactly one of the two names is listed.
                if (roundData.Action == GameplayActionType.tutorial_build || roundData.Action == GameplayActionType.tutorial_read)
                {
                    timelineMetadataCafbScreen.MuteList.Add("VO Standard Audio");
                }
                else
                {
                    timelineMetadataCafbScreen.MuteList.Add("VO Tutorial Audio");
                }
                
                // The chickadee's recording of the round word is handed to the timeline as the
                // clip sequence for the named clip.
                TimelineSettableAudioSourceSequence settableAudioSourceSequence = new TimelineSettableAudioSourceSequence();
                settableAudioSourceSequence.ClipName = "Chick Speaks Words";
                settableAudioSourceSequence.AudioClipSequence = new List<AudioClip>();
                settableAudioSourceSequence.AudioClipSequence.Add(_audioManager.GetAudioSource(ChickadeeSoundKeys.Word, word).clip);
                
                timelineMetadataCafbScreen.SettableAudioSourceSequences = new List<TimelineSettableAudioSourceSequence>();
                timelineMetadataCafbScreen.SettableAudioSourceSequences.Add(settableAudioSourceSequence);

                _onCafbRoundOutroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.RoundOutroPresentedToScreen, timelineMetadataCafbScreen, true);
                return _onCafbRoundOutroCompletePromise;
            });
            
            // Populate the score tree.
            sequenceList.Add(() =>
            {
                // The score tree is shown before its timelines start.
                _worldController.ToggleScoreTree(true);
                
                int maxNumberScoreTreeNests = _scoreTreeController.GetMaxNumScoreTreeNests();
                int currentNumberScoreTreeTiles = _scoreTreeController.GetCurrNumScoreTreeTiles();

                TimelineMetadata timelineMetadata = new TimelineMetadata();
                timelineMetadata.MuteList = new List<string>();
                
                // Nests are numbered from 1. Every nest above the current tile count gets both its
                // Transform and its Animator name added to the mute list. With 6 nests and 2 tiles
                // already placed, tiles 3 to 6 are listed.
                for (int i = 1; i <= maxNumberScoreTreeNests; i++)
                {
                    if (i > currentNumberScoreTreeTiles)
                    {
                        timelineMetadata.MuteList.Add($"Tile {i} Transform");
                        timelineMetadata.MuteList.Add($"Tile {i} Animator");
                    }
                }

                // The tutorial test is the same as for the first timeline, but the narrator names
                // are different.
                if (roundData.Action == GameplayActionType.tutorial_read || roundData.Action == GameplayActionType.tutorial_build)
                {
                    timelineMetadata.MuteList.Add("Narrator Standard Audio Source");
                }
                else
                {
                    timelineMetadata.MuteList.Add("Narrator Tutorial Audio Source");
                }
                
                // The base timeline is started here but awaited in the next step, so it runs
                // alongside the tile-position timeline.
                _onScoreTreeBaseRoundOutroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.ScoreTreeDropBase, timelineMetadata, true);
                
                // Picks the drop position from the count of tiles already placed: 0 gives position
                // 1, 1 gives position 2, and so on up to 5, which gives position 6. Any other
                // count leaves the field with its earlier value, null if it was never set, and
                // this step returns that value.
                switch (currentNumberScoreTreeTiles)
                {
                    case 0:
                        _onScoreTreeTileRoundOutroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.ScoreTreeDropPos1);
                        break;
                    case 1:
                        _onScoreTreeTileRoundOutroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.ScoreTreeDropPos2);
                        break;
                    case 2:
                        _onScoreTreeTileRoundOutroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.ScoreTreeDropPos3);
                        break;
                    case 3:
                        _onScoreTreeTileRoundOutroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.ScoreTreeDropPos4);
                        break;
                    case 4:
                        _onScoreTreeTileRoundOutroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.ScoreTreeDropPos5);
                        break;
                    case 5:
                        _onScoreTreeTileRoundOutroCompletePromise = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.ScoreTreeDropPos6);
                        break;
                }
                
                return _onScoreTreeTileRoundOutroCompletePromise;
            });
            
            sequenceList.Add(() =>
            {
                return _onScoreTreeBaseRoundOutroCompletePromise;
            });
            
            sequenceList.Add(() =>
            {
                // The tile is added only after both timelines have finished. If the tree is not
                // yet complete, it is hidden and the camera jumps straight to its pulled-out
                // state, because the crossfade time is 0. A completed tree stays shown.
                _scoreTreeController.AddTileToScoreTree(tileToPresentToScreen);

                if (!_scoreTreeController.DidCompleteScoreTree())
                {
                    _worldController.ToggleScoreTree(false);
                    _worldController.View.WorldCameraAnimator.SetBool(WordBirdAnimationData.WorldCameraAnimationBools.In.ToString(), false);
                    _worldController.View.WorldCameraAnimator.CrossFadeInFixedTime(WordBirdAnimationData.WorldCameraAnimationStates.PulledOut.ToString(), 0f);
                }
                
                return Promise.Resolved();
            });

            return PromiseUtilities.Sequence(sequenceList);
        }
        
        /// <summary>
        /// Lays the letters out in a row under the parent, then shifts the whole row so that it is
        /// centred on the parent. Every letter is turned 180 degrees about Y. At least one letter
        /// is needed, because the centring reads the first and last created letters. overrideScale
        /// is passed through to the asset manager.
        /// </summary>
        protected void CreateAnimalLetters(Transform parent, List<string> letters, float overrideScale = 0f)
        {
            RoundDataPayload roundData = _roundManager.GetCurrentRoundData();
            
            List<AnimalLetter> animalLetters = new List<AnimalLetter>();
            
            // positionOffset ends the loop as the local x of the last letter's centre, with the
            // first letter's centre at 0.
            float positionOffset = 0.0f;
            
            for (int i = 0; i < letters.Count; i++)
            {
                string letter = letters[i];
                
                AnimalLetter animalLetter = _tileAssetManager.CreateAnimalLetter(letter, parent, overrideScale);
                
                animalLetters.Add(animalLetter);
                
                Vector3 localPosition = animalLetter.transform.localPosition;
                
                if (i == 0)
                {
                    animalLetter.transform.localPosition = new Vector3(positionOffset, localPosition.y, localPosition.z);
                }
                else
                {
                    AnimalLetter previousLetter = animalLetters[i - 1];
                    // The centre-to-centre distance is half the previous width, plus the round's
                    // letter spacing, plus half this letter's width. For widths 2 and 4 with
                    // spacing 0, the second letter lands at 1 + 0 + 2 = 3.
                    positionOffset = positionOffset + previousLetter.LetterAlignmentWidth / 2;
                    positionOffset = positionOffset + roundData.AnimalLetterSpacing;
                    positionOffset = positionOffset + animalLetter.LetterAlignmentWidth / 2; 
                    animalLetter.transform.localPosition = new Vector3(positionOffset, localPosition.y, localPosition.z);
                }
            }
            
            // Adjust the new bounds to make everything centered.
            float firstLetterOffset = animalLetters[0].LetterAlignmentWidth / 2;
            float lastLetterOffset = animalLetters[animalLetters.Count - 1].LetterAlignmentWidth / 2;
            // This turns the offset into lastCentre + lastHalf - firstHalf, which is the row's
            // full width and twice its midpoint. Continuing the example: halves 1 and 2 give 3 + 1
            // = 4. The shift below of 4 / 2 moves the centres to -2 and 1, so the edges sit at -3
            // and 3. Equal halves need no adjustment.
            if (firstLetterOffset < lastLetterOffset)
            {
                positionOffset = positionOffset + Mathf.Abs(firstLetterOffset - lastLetterOffset);
            }
            else if (firstLetterOffset > lastLetterOffset)
            {
                positionOffset = positionOffset - Mathf.Abs(firstLetterOffset - lastLetterOffset);
            }
            
            foreach (AnimalLetter animalLetter in animalLetters)
            {
                Vector3 localPosition = animalLetter.transform.localPosition;
                animalLetter.transform.localPosition = new Vector3(localPosition.x - positionOffset / 2, localPosition.y, localPosition.z);
                animalLetter.transform.localEulerAngles = new Vector3(0, 180, 0);
            }
        }
        
        /// <summary>
        /// The retry outro after a wrong attempt. Leftover tiles hop away while a narrator line
        /// plays. After a short pause, the slider resets, the merged tile stops celebrating, the
        /// hatch opens and the tiles start clearing, along with a "practice again later" line. The
        /// sequence waits for the clearing, closes the hatch, plays the chickadee's encouragement,
        /// and ends after a fixed 2 s camera pause.
        /// </summary>
        protected virtual IPromise WafbRoundOutro()
        {
            List<ITileController> tileTray = _elkoninBoxController.GetAllTilesInTray();
            
            // The lambdas capture this variable, not its value. The wait step further down
            // therefore sees the ClearTilesOutro promise assigned in the step before it, not this
            // placeholder.
            IPromise tileClearPromise = new Promise();
            
            List<Func<IPromise>> retryRoundOutroSequenceList = new List<Func<IPromise>>();

            retryRoundOutroSequenceList.Add(()=>
            {
                for (int i = 0; i < _draggableTiles.Count; i++)
                {
                    ITileController tileController = _draggableTiles[i];
                    
                    if (!tileTray.Contains(tileController))
                    {
                        // The same hop rule as the first-attempt outro: indices 0 and 1 use one
                        // animation and the rest use the other.
                        string triggerToSet = i < 2
                            ? WordBirdAnimationData.WordBirdTileAnimationTriggers.HopAway1.ToString()
                            : WordBirdAnimationData.WordBirdTileAnimationTriggers.HopAway3.ToString();
                        tileController.View.TileAnimator.SetTrigger(triggerToSet);
                    }
                }
                
                return _audioManager.Play(NarratorVo.ThatsItAlt);
            });
            
            retryRoundOutroSequenceList.Add(()=>
            {
                return _waitPromiseService.Run(0.25f);
            });
            
            retryRoundOutroSequenceList.Add(()=>
            {
                // reset the slider position when attempting the round again
                _birdHouseController.ResetSliderPosition();
                
                // Animate out the merged tile.
                _elkoninBoxController.GetMergedTile(0).View.TileAnimator.SetBool(WordBirdAnimationData.WordBirdTileAnimationBools.Celebrate.ToString(), false);
                
                // Open the birdhouse to discard the merged tile.
                _birdHouseController.View.BirdHouseAnimator.SetBool(WordBirdAnimationData.BirdHouseAnimationBools.Hatch_Open.ToString(), true);
                
                tileClearPromise = _elkoninBoxController.ClearTilesOutro();
                
                return _audioManager.Play(NarratorVo.LetsPracticeThatWordAgainLater);
            });
            
            retryRoundOutroSequenceList.Add(()=>
            {
                return tileClearPromise;
            });
            
            retryRoundOutroSequenceList.Add(()=>
            {
                _birdHouseController.View.BirdHouseAnimator.SetBool(WordBirdAnimationData.BirdHouseAnimationBools.Hatch_Open.ToString(), false);
                return _chickadeeController.PlayChickadeeEncouragementAudio();
            });
            
            retryRoundOutroSequenceList.Add(()=>
            {
                // The step ends after a fixed 2 s wait, not when the camera animation ends.
                _worldController.View.WorldCameraAnimator.SetBool(WordBirdAnimationData.WorldCameraAnimationBools.In.ToString(), false);
                
                return _waitPromiseService.Run(2f);
            });
            
            return PromiseUtilities.Sequence(retryRoundOutroSequenceList);
        }

        /// <summary>
        /// Records the round score and tells analytics how the round ended. The game score gains 1
        /// only for exactly one attempt. The correct flag is 1 for one attempt or fewer, and the
        /// helping-hand flag is true for more than one. The method then destroys the draggable
        /// tiles that are not in the tray, cancels timers and idle breaks, unhooks every callback
        /// and clears the lists, so the next Setup starts from an empty state.
        /// </summary>
        protected virtual IPromise RoundCleanup()
        {
            _scoreService.AddRoundScoreData(_scoreDataPayload);
            
            if (_numAnswerAttempts == 1)
            {
                _scoreService.TotalGameScore += 1;
            }
            
            int correctFlag = _numAnswerAttempts > 1 ? 0 : 1;
            bool hasHelpingHandAppeared = _numAnswerAttempts > 1;
            
            _learningAnalyticsReporter.EndRound(correctFlag, _numAnswerAttempts, hasHelpingHandAppeared);
            
            _inactivityService.CancelTimer();
            
            foreach (ITileController draggableTile in _draggableTiles)
            {
                // Tiles still in the tray are not destroyed here. The tray is emptied by
                // ClearElkoninBoxData below.
                if (draggableTile != null && !_elkoninBoxController.IsTileInTray(draggableTile))
                {
                    draggableTile.Destroy();
                }
            }
            
            // Stop all idle breaks.
            foreach (ITileController tileController in _tileIdleBreakPromises.Keys)
            {
                // The loop only cancels each loop. The dictionary is cleared after the loop,
                // because removing entries while enumerating Keys would throw.
                _tileIdleBreakPromises[tileController].RequestCancel();
            }
            
            _tileIdleBreakPromises.Clear();
            _chickadeeController.ToggleChickadeeIdleBreaks(false);
            _onPendulumPressedPromise = null;
            _onRoundCompletePromise = null;
            _cancelableVoSequence = null;
            
            _helpingHandService.Hide();
            // Passing null unhooks the callbacks that Setup registered, so later presses cannot
            // resolve this round's promises.
            _birdHouseController.SetupPendulumCallback(null);
            _birdHouseController.SetupSubmitButtonCallback(null);
            _birdHouseController.SetupSliderClickCallback(null);
            _birdHouseController.ToggleAllInteractivity(false);
            _chickadeeController.SetupChickadeeTapCallback(null);
            _chickadeeController.ToggleChickadeeInteractivity(false);
            _chickadeeController.View.ChickadeeAnimator.SetTrigger(WordBirdAnimationData.ChickadeeAnimationTriggers.Reset.ToString());
            _elkoninBoxController.ClearElkoninBoxData();
            _worldController.ToggleReadAloudUi(false);
            _draggableTiles.Clear();
            _draggableTileParents.Clear();
            
            _hasMediumTiles = false;
            _tileForScoreTree = null;
            
            return Promise.Resolved();
        }

        #endregion

        #region INPUT INTERRUPTION
            
        /// <summary>
        /// Called on every kind of player input. It cancels the current cancelable narration only
        /// while that narration is unresolved, then restarts the inactivity timer from zero.
        /// </summary>
        public virtual void InterruptInactivity()
        {
            if (_cancelableVoSequence != null && _cancelableVoSequence.State == PromiseState.NotResolved)
            {
                _cancelableVoSequence.RequestCancel();
            }
            
            _inactivityService.RestartTimer();
        }
        
        /// <summary>
        /// The base inactivity handler only logs the inactivity level and timer, then resolves at
        /// once.
        /// </summary>
        protected virtual IPromise InactivityCallback()
        {
            Debug.LogWarning($"Inactivity has triggered! - Level {_inactivityService.InactivityLevel} timer = {_inactivityService.InactivityTimer}");
            return Promise.Resolved();
        }
        
        #endregion
        
        #region BIRD HOUSE METHODS

        /// <summary>
        /// Sets the interactable flag on every draggable tile, with no null check. Tray-preset
        /// tiles are left unchanged.
        /// </summary>
        protected void ToggleDraggableTilesInteractivity(bool active)
        {
            foreach (ITileController tileController in _draggableTiles)
            {
                tileController.Model.Interactable = active;
            }
        }
        
        /// <summary>
        /// Creates the round's tiles. A shuffled copy of the choices becomes the draggable tiles,
        /// one per home slot. The preset tray entries become tiles placed in their slots. All tiles
        /// start at the discard point, and the slot list, with null for empty slots, is handed to
        /// the tray controller together with OnTileRemoved.
        /// </summary>
        protected virtual void SetupTiles(ElkoninBoxTrayMode mode)
        {
            RoundDataPayload roundData = _roundManager.GetCurrentRoundData();
            
            var tileAssetData = _roundManager.CurrentRoundTileMaterialName;
            
            // The choices are shuffled as a copy, so the round data keeps its order while the
            // slots get random letters.
            List<WordBirdTileData> wbtdChoices = new List<WordBirdTileData>(roundData.Choices);
            
            CollectionUtilities.Shuffle(wbtdChoices);
            
            int index = 0;
            
            foreach (WordBirdTileData data in wbtdChoices)
            {
                // Choices beyond the slot count get no tile but still advance index. With 5
                // choices and 4 slots, tiles letter_tile_0 to letter_tile_3 are made, the fifth
                // choice is skipped, and index ends at 5.
                if (index < _draggableTileParents.Count)
                {
                    IWordBirdTileModel tileModel = new WordBirdTileModel();
                    
                    string name = $"letter_tile_{index}";
                    
                    // The tile's index argument is its home slot number, so a tile returning from
                    // the tray or the ground goes back to the slot it came from.
                    ITileController tileController = _tileFactory.Create(Vector3.zero, (int)data.Size, tileModel, _draggableTileParents[index], true, tileAssetData);
                    
                    // Draggable tiles get OnDragged as their handler. Tray-preset tiles below get
                    // OnTileButtonDown instead.
                    tileController.Setup(data.Letter, data.Phoneme, index, false, name, OnDragged, null, null, null);
                    
                    tileModel.HasElongatedPhoneme = data.HasElongatedPhoneme;
                    
                    tileController.View.Text.text = data.Letter;
                    
                    // The font-size override applies only in read rounds and only when the size is
                    // positive.
                    if (roundData.TileFontSize > 0 && roundData.Action == GameplayActionType.read)
                    {
                        tileController.View.Text.fontSize = roundData.TileFontSize;
                    }
                    
                    tileController.View.RootObject.transform.position = _elkoninBoxController.View.DiscardedTileParent.position;
                    _draggableTiles.Add(tileController);
                    
                    if (data.Size != WordBirdConstants.TileSize.Small)
                    {
                        _hasMediumTiles = true;
                    }
                }
                
                index++;
            }
            
            int currentIndex = 0;
            
            List<ITileController> currentTray = new List<ITileController>();
            
            // A null tray entry keeps its slot empty as null and advances only the slot counter.
            // Tile names continue from index, so in the example above the first preset tile is
            // letter_tile_5.
            foreach (WordBirdTileData data in roundData.Tray)
            {
                if (data == null)
                {
                    currentTray.Add(null);
                    currentIndex++;
                    continue;
                }
                
                IWordBirdTileModel tileModel = new WordBirdTileModel();
                
                string name = $"letter_tile_{index}";
                
                ITileController tileController = _tileFactory.Create(Vector3.zero, (int)data.Size, tileModel, _elkoninBoxController.View.TileParent, true, tileAssetData);
                
                // Preset tray tiles receive their slot number as their index.
                tileController.Setup(data.Letter, data.Phoneme, currentIndex, false, name, null, null, OnTileButtonDown, null);

                tileModel.HasElongatedPhoneme = data.HasElongatedPhoneme;
                
                tileController.View.Text.text = data.Letter;
                
                tileController.View.RootObject.transform.position = _elkoninBoxController.View.DiscardedTileParent.position;
                
                currentTray.Add(tileController);
                
                index++;
                currentIndex++;
            }
            
            _elkoninBoxController.SetupElkoninBoxRound(mode, currentTray, OnTileRemoved);
        }

        /// <summary>
        /// Sends a tile taken out of the tray back to the home slot given by its Model.Index. The
        /// tile jumps to that position and is reparented there at the same time. The index must lie
        /// within the home-slot list.
        /// </summary>
        protected virtual void OnTileRemoved(ITileController tileController)
        {
            Transform desiredParent = _draggableTileParents[tileController.Model.Index];
            
            tileController.JumpToPosition(desiredParent.position, WordBirdConstants.TileJumpPower, WordBirdConstants.TileJumpDuration);
            tileController.View.RootObject.transform.SetParent(desiredParent);
        }
        
        /// <summary>
        /// A snapshot of one press: where it started, how long it has been held, whether the tile
        /// was interactable when pressed (later changes are not seen), and the handle of the
        /// hold-timeout coroutine.
        /// </summary>
        internal class TileClickData
        {
            public Vector2 ClickStartPos;
            public float ClickHoldTimer;
            public bool Interactable;
            public ICoroutineHandle ClickTimeoutCoroutine;
        }

        private void CreateTileClickData(ITileController tileController, Vector2 startPos)
        {
            TileClickData tileClickData = new TileClickData();
            tileClickData.ClickStartPos = startPos;
            tileClickData.Interactable = tileController.Model.Interactable;
            // The hold timer starts with the press. OnDragUp or OnDragBegin kills it.
            tileClickData.ClickTimeoutCoroutine = _coroutineService.Run(ClickTimeoutCounter(tileClickData, tileController));
            _tileClickStartData.Add(tileController, tileClickData);
        }
        
        /// <summary>
        /// Adds each frame's time until the hold threshold is reached, then plays the tile's sound
        /// with a jump if the tile was interactable when pressed. After this fires, ClickHoldTimer
        /// is at or above the threshold, so a later dragUp or dragBegin does not play the sound a
        /// second time.
        /// </summary>
        private IEnumerator<float> ClickTimeoutCounter(TileClickData data, ITileController tileController)
        {
            data.ClickHoldTimer = 0;
            
            while (data.ClickHoldTimer < WordBirdConstants.ClickHoldTimeoutThreshold)
            {
                data.ClickHoldTimer += Time.deltaTime;
                yield return 0f;
            }
            
            if (data.Interactable)
            {
                PlayTilePhonemeSequence(tileController, true);
            }
        }

        /// <summary>
        /// The tap handler for tiles preset in the tray. Every tap is logged. Only interactable
        /// tiles count as activity and play their sound, and they play at once without waiting for
        /// the hold threshold.
        /// </summary>
        protected virtual void OnTileButtonDown(ITileController tileController, ClickableEventArgs args)
        {
            _learningAnalyticsReporter.Tap(args.PointerEventData.position, tileController.Model.AnalyticsTag, tileController.Model.Interactable, tileController.Model.TileValue);
            
            if (tileController.Model.Interactable)
            {
                InterruptInactivity();
                PlayTilePhonemeSequence(tileController, true);
            }
        }
        
        /// <summary>
        /// Routes each drag event to its handler. Event types not listed are ignored.
        /// </summary>
        protected virtual void OnDragged(ITileController tileController, DraggableEventArgs args)
        {
            switch (args.DragType)
            {
                case DraggableEventArgs.EventType.dragDown:
                    OnDragDown(tileController, args);
                    break;
                
                case DraggableEventArgs.EventType.dragUp:
                    OnDragUp(tileController, args);
                    break;
                
                case DraggableEventArgs.EventType.dragBegin:
                    OnDragBegin(tileController, args);
                    break;
                
                case DraggableEventArgs.EventType.freeDrag:
                    CalculateFreeDrag(tileController, args);
                    break;
                
                case DraggableEventArgs.EventType.dragEnd:
                    OnDragEnd(tileController, args);
                    break;
            }
        }
        
        /// <summary>
        /// Records the press and clears the drag-started flag. For an interactable tile, the press
        /// counts as activity, and the inactivity timer stays paused while the tile is held, until
        /// OnDragUp resumes it.
        /// </summary>
        protected virtual void OnDragDown(ITileController tileController, DraggableEventArgs args)
        {
            CreateTileClickData(tileController, args.DragPosition);
            
            if (!_tileDragStarted.ContainsKey(tileController))
            {
                _tileDragStarted.Add(tileController, false);
            }
            else
            {
                _tileDragStarted[tileController] = false;
            }
            
            if (tileController.Model.Interactable)
            {
                InterruptInactivity();
                _inactivityService.PauseTimer(true);
            }
        }
        
        /// <summary>
        /// Ends a press. When the release is within 10 DragPosition units of the press start, it is
        /// logged as a tap. A release before the hold threshold plays the sound with a jump,
        /// provided the tile was interactable when pressed. The inactivity timer resumes only if
        /// the tile is interactable now.
        /// </summary>
        protected virtual void OnDragUp(ITileController tileController, DraggableEventArgs args)
        {
            if (_tileClickStartData.ContainsKey(tileController))
            {
                TileClickData tileClickData = _tileClickStartData[tileController];
                _coroutineService.KillCoroutine(tileClickData.ClickTimeoutCoroutine);
                
                if (Mathf.Abs(Vector2.Distance(args.DragPosition, tileClickData.ClickStartPos)) < 10)
                {
                    _learningAnalyticsReporter.Tap(tileClickData.ClickStartPos, tileController.Model.AnalyticsTag, tileController.Model.Interactable, tileController.Model.TileValue);
                }
                
                if (tileClickData.ClickHoldTimer < WordBirdConstants.ClickHoldTimeoutThreshold && tileClickData.Interactable)
                {
                    PlayTilePhonemeSequence(tileController, true);
                }
                
                _tileClickStartData.Remove(tileController);
            }
            
            if (tileController.Model.Interactable)
            {
                _inactivityService.PauseTimer(false);
            }
        }
        
        /// <summary>
        /// Turns a press into a drag. The hold timer is killed, and an early drag plays the sound
        /// without a jump. For an interactable tile, the other tiles turn to look at it and the
        /// drag-started flag is set, which lets free-drag moves through.
        /// </summary>
        protected virtual void OnDragBegin(ITileController tileController, DraggableEventArgs args)
        {
            _learningAnalyticsReporter.DragBegin(args.PointerEventData.position, tileController.Model.AnalyticsTag, tileController.Model.TileValue, tileController.Model.Interactable);
            
            if (_tileClickStartData.ContainsKey(tileController))
            {
                TileClickData tileClickData = _tileClickStartData[tileController];
                _coroutineService.KillCoroutine(tileClickData.ClickTimeoutCoroutine);
                
                if (tileClickData.ClickHoldTimer < WordBirdConstants.ClickHoldTimeoutThreshold && tileClickData.Interactable)
                {
                    PlayTilePhonemeSequence(tileController, false);
                }
                
                _tileClickStartData.Remove(tileController);
            }
            
            if (tileController.Model.Interactable)
            {
                SetTilesLookAt(tileController.View.RootObject.transform);
                _tileDragStarted[tileController] = true;
            }
        }

        /// <summary>
        /// Moves the tile only while it is interactable and a drag has begun. Each move counts as
        /// activity.
        /// </summary>
        protected virtual void CalculateFreeDrag(ITileController tileController, DraggableEventArgs args)
        {
            if (!tileController.Model.Interactable || !_tileDragStarted[tileController])
            {
                return;
            }
            
            InterruptInactivity();
            
            Transform dragZParent = _birdHouseController.View.TileDragZParent;
            Transform tileRoot = tileController.View.RootObject.transform;
            
            Vector3 newPos = tileRoot.position;
            // The plane faces world Z and passes through the drag parent, so the pointer is
            // projected to that depth. If the projection fails, the tile stays where it is.
            Plane dragZPlane = new Plane(Vector3.forward, dragZParent.position);
            KeyValuePair<bool, Vector3> screenPos = CameraVectorUtilities.GetScreenPointProjectionOnPlane(_worldController.View.WorldCamera, args.DragPosition, dragZPlane);
            
            if (screenPos.Key)
            {
                newPos = screenPos.Value;
            }
            
            // Adjust the draggable shadow to disappear once the tile is above the ground.
            IShadowController draggableShadow = tileController.GetTileShadow();
            // The shadow check uses the tile's position before this frame's move, and the shadow
            // is shown while the tile is at or above the shadow's height.
            draggableShadow.IsEnabled = tileRoot.position.y >= draggableShadow.View.ShadowTransform.position.y;
            
            // Subtracting the local offset of TileCenter puts the tile's centre, rather than its
            // root, under the pointer. zPos holds the drag parent's y, and the clamp keeps the
            // tile from sinking below that height.
            Vector3 tileCenter = (newPos - tileController.View.TileCenter.localPosition);
            float zPos = dragZParent.position.y;
            tileRoot.position = new Vector3(tileCenter.x, tileCenter.y < zPos ? zPos : tileCenter.y, tileCenter.z);;
            
            _elkoninBoxController.OnTileDragOverTray(tileController, args);
        }
        
        /// <summary>
        /// Clears all look-at targets, then settles the drop. An interactable tile dropped in the
        /// tray zone is placed there. A non-interactable tile dropped in the zone is only logged. A
        /// drop outside the zone is logged as ground, takes the tile out of the tray if it was in
        /// it, and otherwise sends an interactable, dragged tile jumping back to its home slot.
        /// Last it refreshes the inactivity state and forgets the drag flag.
        /// </summary>
        protected virtual void OnDragEnd(ITileController tileController, DraggableEventArgs args)
        {
            SetTilesLookAt(null);
            
            if (_elkoninBoxController.TileWithinTrayDropZone(tileController))
            {
                if (tileController.Model.Interactable)
                {
                    _elkoninBoxController.PlaceTile(tileController, args);
                }
                else
                {
                    _learningAnalyticsReporter.DragEnd(args.PointerEventData.position, tileController.Model.AnalyticsTag, tileController.Model.TileValue, "answer_box");
                }
            }
            else
            {
                _learningAnalyticsReporter.DragEnd(args.PointerEventData.position, tileController.Model.AnalyticsTag, tileController.Model.TileValue, "ground");
                
                if (_elkoninBoxController.IsTileInTray(tileController))
                {
                    _elkoninBoxController.RemoveTile(tileController);
                }
                else if (tileController.Model.Interactable && _tileDragStarted[tileController])
                {
                    // Indexes the drag flag directly, so a dragDown must have created its entry.
                    tileController.JumpToPosition(_draggableTileParents[tileController.Model.Index].position, WordBirdConstants.TileJumpPower, WordBirdConstants.TileJumpDuration);
                }
            }
            
            CheckAndSetInactivityState();

            if (_tileDragStarted.ContainsKey(tileController))
            {
                _tileDragStarted.Remove(tileController);
            }
        }
        
        /// <summary>
        /// With a transform, every other tile turns to look at it. With null, all targets are
        /// cleared. Tray entries can be null for empty slots, so they are checked, and the dragged
        /// tile itself is skipped in both lists.
        /// </summary>
        protected void SetTilesLookAt(Transform transform)
        {
            foreach (ITileController t in _draggableTiles)
            {
                if (transform != null)
                {
                    if (t.View.RootObject.transform != transform)
                    {
                        t.LookAt(transform);
                    }
                }
                else
                {
                    t.LookAt(null);
                }
            }
            
            foreach (ITileController t in _elkoninBoxController.GetAllTilesInTray())
            {
                if (transform != null)
                {
                    if (t != null && t.View.RootObject.transform != transform)
                    {
                        t.LookAt(transform);
                    }
                }
                else if (t != null)
                {
                    t.LookAt(null);
                }
            }
        }

        #endregion

        #region TILE METHODS

        /// <summary>
        /// Plays a tile's sound and animation. Tiles with no sound id are skipped entirely. The
        /// tile's idle-break loop stops during the animation and restarts after a 1 s wait. The
        /// sequence that restarts it is started but not returned. The sound id with every "/"
        /// removed becomes the animation name, so "/m/" becomes "m".
        /// </summary>
        private void PlayTilePhonemeSequence(ITileController tileController, bool hasJump)
        {
            string soundId = tileController.Model.SoundId;
            
            if (string.IsNullOrEmpty(soundId))
            {
                return;
            }
            
            _audioManager.Play(PhonemeSoundKeys.Normal, soundId);
            
            // Stop the letter tile idle break until after this sequence is complete.
            string animationValue = soundId.Replace("/", "");
            
            SetTileIdleBreakSequencePromise(tileController, false);
            
            if (hasJump)
            {
                tileController.PlayPhonemeAnimation(animationValue);
            }
            else
            {
                // Without a jump, the asset manager plays the animation, which is the path used
                // when the press turns into a drag.
                _tileAssetManager.PlayNoJumpTilePhonemeAnimation(tileController, animationValue);
            }
            
            // Start the letter tile idle break once the sequence is over.
            List<Func<IPromise>> sequenceList = new List<Func<IPromise>>();
            
            sequenceList.Add(()=>
            {
                return _waitPromiseService.Run(1f);
            });
            
            sequenceList.Add(()=>
            {
                SetTileIdleBreakSequencePromise(tileController, true);
                return Promise.Resolved();
            });
            
            PromiseUtilities.Sequence(sequenceList);
        }

        /// <summary>
        /// Starts or stops a tile's idle-break loop. Stopping cancels and removes the entry, and a
        /// null tile is ignored. Starting builds a loop: wait a random 2 to 6 whole seconds,
        /// trigger the idle animation if the tile is still registered, wait 2 s, then start again
        /// while still registered. Starting while a loop exists replaces the stored promise.
        /// </summary>
        protected void SetTileIdleBreakSequencePromise(ITileController tileController, bool active)
        {
            if (tileController == null)
            {
                return;
            }
            
            bool containsTile = _tileIdleBreakPromises.ContainsKey(tileController);
            
            if (!active && containsTile)
            {
                _tileIdleBreakPromises[tileController].RequestCancel();
                _tileIdleBreakPromises.Remove(tileController);
                return;
            }
            
            if (!active)
            {
                return;
            }
            
            List<Func<IPromise>> idleBreakSequenceList = new List<Func<IPromise>>();
            
            idleBreakSequenceList.Add(()=>
            {
                // The int overload of Random.Range excludes its upper bound, so the wait is 2, 3,
                // 4, 5 or 6 seconds.
                int randomWaitDuration = UnityEngine.Random.Range(2, 7);
                
                return _waitPromiseService.Run(randomWaitDuration);
            });
            
            idleBreakSequenceList.Add(()=>
            {
                // The trigger is skipped once the tile has been removed from the dictionary, or
                // when its animator is gone.
                if (tileController != null && tileController.View.TileAnimator != null && _tileIdleBreakPromises.ContainsKey(tileController))
                {
                    tileController.View.TileAnimator.SetTrigger(WordBirdAnimationData.WordBirdTileAnimationTriggers.IdleBreak.ToString());
                }
                
                return _waitPromiseService.Run(2f);
            });

            // The chained step re-arms the loop only while the tile is still registered. Removing
            // the entry ends the cycle even if the cancel request did not stop the current wait.
            IPromise idleBreakRoundTripPromise = PromiseUtilities.Sequence(idleBreakSequenceList).Chain(()=>
            {
                if (tileController != null && _tileIdleBreakPromises.ContainsKey(tileController))
                {
                    SetTileIdleBreakSequencePromise(tileController, true);
                }

                return Promise.Resolved();
            });
            
            if (!containsTile)
            {
                _tileIdleBreakPromises.Add(tileController, idleBreakRoundTripPromise);
            }
            else
            {
                _tileIdleBreakPromises[tileController] = idleBreakRoundTripPromise;
            }
        }
        
        #endregion
        
        #region NARRATOR VO HANDLING

        /// <summary>
        /// Wraps one flag in a class, so a single instance can be shared and changed by reference,
        /// for example between lambdas.
        /// </summary>
        internal class SkipBool
        {
            public bool IsSkipped;
        }

        /// <summary>
        /// The phrasings for narrator lines about one tray slot. GetNarratorVoKeyForSlot maps each
        /// phrasing and slot to a voice line.
        /// </summary>
        internal enum NarratorLetterSlotVoType
        {
            DragTheXLetter,
            DragItToTheXSlot,
            TheXLetterIs,
            IsTheXLetter,
            WhatsTheXLetter,
            ThatsTheXSound
        }
        
        /// <summary>
        /// Maps a slot and a phrasing to a narrator line. Slot 0 is always the first letter, and
        /// slot 3 is always the last. Slots 1 and 2 depend on the current tray size: with 3 slots
        /// they mean middle and last, and with 4 slots second and third. isSingle picks a single or
        /// multiple variant only for first and last lines, and never for the sound lines. Any other
        /// slot, or a tray size other than 3 or 4 for slots 1 and 2, returns the first-letter drag
        /// line set as the default.
        /// </summary>
        protected NarratorVo GetNarratorVoKeyForSlot(int slotIndex, NarratorLetterSlotVoType type, bool isSingle)
        {
            NarratorVo key = NarratorVo.DragTheFirstLetterOfTheWord;
            
            List<ITileController> tileTray = _elkoninBoxController.GetAllTilesInTray();
            
            switch (slotIndex)
            {
                case 0:
                    switch (type)
                    {
                        case NarratorLetterSlotVoType.DragTheXLetter:
                            key = isSingle ? NarratorVo.DragTheLetter_First_Single : NarratorVo.DragTheLetter_First_Multiple;
                            break;
                        
                        case NarratorLetterSlotVoType.DragItToTheXSlot:
                            key = isSingle ? NarratorVo.DragItToTheLetter_First_Single : NarratorVo.DragItToTheLetter_First_Multiple;
                            break;
                        
                        case NarratorLetterSlotVoType.IsTheXLetter:
                            key = isSingle ? NarratorVo.IsTheLetter_First_Single : NarratorVo.IsTheLetter_First_Multiple;
                            break;
                        
                        case NarratorLetterSlotVoType.TheXLetterIs:
                            key = isSingle ? NarratorVo.TheLetterIs_First_Single : NarratorVo.TheLetterIs_First_Multiple;
                            break;
                        
                        case NarratorLetterSlotVoType.WhatsTheXLetter:
                            key = isSingle ? NarratorVo.WhatsTheLetter_First_Single : NarratorVo.WhatsTheLetter_First_Multiple;
                            break;
                        
                        case NarratorLetterSlotVoType.ThatsTheXSound:
                            key = NarratorVo.ThatsTheFirstSoundInTheWord;
                            break;
                    }
                    break;
                
                case 1:
                    switch (type)
                    {
                        case NarratorLetterSlotVoType.DragTheXLetter:
                            // For example, slot 1 with DragTheXLetter gives the middle-letter line
                            // in a three-slot tray and the second-letter line in a four-slot tray.
                            if (tileTray.Count == 3)
                            {
                                key = NarratorVo.DragTheMiddleLetterOfTheWord;
                            }
                            else if (tileTray.Count == 4)
                            {
                                key = NarratorVo.DragTheSecondLetterOfTheWord;
                            }
                            break;
                        
                        case NarratorLetterSlotVoType.DragItToTheXSlot:
                            if (tileTray.Count == 3)
                            {
                                key = NarratorVo.DragItToTheMiddleSpot;
                            }
                            else if (tileTray.Count == 4)
                            {
                                key = NarratorVo.DragItToTheSecondSpot;
                            }
                            break;
                        
                        case NarratorLetterSlotVoType.IsTheXLetter:
                            if (tileTray.Count == 3)
                            {
                                key = NarratorVo.IsTheMiddleLetterInTheWord;
                            }
                            else if (tileTray.Count == 4)
                            {
                                key = NarratorVo.IsTheSecondLetterInTheWord;
                            }
                            break;
                        
                        case NarratorLetterSlotVoType.TheXLetterIs:
                            if (tileTray.Count == 3)
                            {
                                key = NarratorVo.TheMiddleLetterIs;
                            }
                            else if (tileTray.Count == 4)
                            {
                                key = NarratorVo.TheSecondLetterIs;
                            }
                            break;
                        
                        case NarratorLetterSlotVoType.WhatsTheXLetter:
                            if (tileTray.Count == 3)
                            {
                                key = NarratorVo.WhatsTheMiddleLetterInTheWord;
                            }
                            else if (tileTray.Count == 4)
                            {
                                key = NarratorVo.WhatsTheSecondLetterInTheWord;
                            }
                            break;
                        
                        case NarratorLetterSlotVoType.ThatsTheXSound:
                            if (tileTray.Count == 3)
                            {
                                key = NarratorVo.ThatsTheMiddleSoundInTheWord;
                            }
                            else if (tileTray.Count == 4)
                            {
                                key = NarratorVo.ThatsTheSecondSoundInTheWord;
                            }
                            break;
                    }
                    break;
                
                case 2:
                    switch (type)
                    {
                        case NarratorLetterSlotVoType.DragTheXLetter:
                            if (tileTray.Count == 3)
                            {
                                // In a three-slot tray, slot 2 is the last slot, so it uses the
                                // last-letter variants. In a four-slot tray it uses the
                                // third-letter lines.
                                key = isSingle ? NarratorVo.DragTheLetter_Last_Single : NarratorVo.DragTheLetter_Last_Multiple;
                            }
                            else if (tileTray.Count == 4)
                            {
                                key = NarratorVo.DragTheThirdLetterOfTheWord;
                            }
                            break;
                        
                        case NarratorLetterSlotVoType.DragItToTheXSlot:
                            if (tileTray.Count == 3)
                            {
                                key = isSingle ? NarratorVo.DragItToTheLetter_Last_Single : NarratorVo.DragItToTheLetter_Last_Multiple;
                            }
                            else if (tileTray.Count == 4)
                            {
                                key = NarratorVo.DragItToTheThirdSpot;
                            }
                            break;
                        
                        case NarratorLetterSlotVoType.IsTheXLetter:
                            if (tileTray.Count == 3)
                            {
                                // The multiple variant of this phrasing uses IsTheLetterIsFinal,
                                // both here and in slot 3.
                                key = isSingle ? NarratorVo.IsTheLetter_Last_Single : NarratorVo.IsTheLetterIsFinal;
                            }
                            else if (tileTray.Count == 4)
                            {
                                key = NarratorVo.IsTheThirdLetterInTheWord;
                            }
                            break;
                        
                        case NarratorLetterSlotVoType.TheXLetterIs:
                            if (tileTray.Count == 3)
                            {
                                key = isSingle ? NarratorVo.TheLetterIs_Last_Single : NarratorVo.TheLetterIs_Last_Multiple;
                            }
                            else if (tileTray.Count == 4)
                            {
                                key = NarratorVo.TheThirdLetterIs;
                            }
                            break;
                        
                        case NarratorLetterSlotVoType.WhatsTheXLetter:
                            if (tileTray.Count == 3)
                            {
                                key = isSingle ? NarratorVo.WhatsTheLetter_Last_Single : NarratorVo.WhatsTheLetter_Last_Multiple;
                            }
                            else if (tileTray.Count == 4)
                            {
                                key = NarratorVo.WhatsTheThirdLetterInTheWord;
                            }
                            break;
                        
                        case NarratorLetterSlotVoType.ThatsTheXSound:
                            if (tileTray.Count == 3)
                            {
                                key = NarratorVo.ThatsTheLastSoundInTheWord;
                            }
                            else if (tileTray.Count == 4)
                            {
                                key = NarratorVo.ThatsTheThirdSoundInTheWord;
                            }
                            break;
                    }
                    break;
                
                case 3:
                    switch (type)
                    {
                        case NarratorLetterSlotVoType.DragTheXLetter:
                            // Slot 3 exists only in four-slot trays and always uses the
                            // last-letter variants, whatever the tray size.
                            key = isSingle ? NarratorVo.DragTheLetter_Last_Single : NarratorVo.DragTheLetter_Last_Multiple;
                            break;
                        
                        case NarratorLetterSlotVoType.DragItToTheXSlot:
                            key = isSingle ? NarratorVo.DragItToTheLetter_Last_Single : NarratorVo.DragItToTheLetter_Last_Multiple;
                            break;
                        
                        case NarratorLetterSlotVoType.IsTheXLetter:
                            key = isSingle ? NarratorVo.IsTheLetter_Last_Single : NarratorVo.IsTheLetterIsFinal;
                            break;
                        
                        case NarratorLetterSlotVoType.TheXLetterIs:
                            key = isSingle ? NarratorVo.TheLetterIs_Last_Single : NarratorVo.TheLetterIs_Last_Multiple;
                            break;
                        
                        case NarratorLetterSlotVoType.WhatsTheXLetter:
                            key = isSingle ? NarratorVo.WhatsTheLetter_Last_Single : NarratorVo.WhatsTheLetter_Last_Multiple;
                            break;
                        
                        case NarratorLetterSlotVoType.ThatsTheXSound:
                            key = NarratorVo.ThatsTheLastSoundInTheWord;
                            break;
                    }
                    break;
            }
            return key;
        }

        #endregion
    }
}
