/*
 * Runs one assessment round as a promise sequence: intro, gameplay, outro, then cleanup.
 * Subclasses supply RoundGameplay, which returns _onRoundCompletePromise, so the round stays in
 * gameplay until that promise resolves. It resolves on submit in the base handler, or, in the
 * subclasses here, when CheckAnswerCorrectness finds the tray spelling the target word. A wrong
 * answer plays the wafb sequence, then resumes through the Wafb1 or Wafb2 override, chosen by the
 * attempt count. Setup must run before Play, because it stores the tool and round data, creates
 * the completion promise and wires the submit button.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public abstract class PhonicsAssessmentRoundBase : IPhonicsAssessmentRound
    {
        /// <summary>
        /// Filled by the round manager's injector before Setup. Every timed pause in the outro and
        /// the wafb sequence uses it.
        /// </summary>
        [Inject] protected IWaitPromiseService _waitPromiseService;
        
        protected IPhonicsAssessmentTool _phonicsAssessmentTool;
        protected PhonicsAssessmentToolRoundData _roundData;
        protected string _tileMaterialName;
        /// <summary>
        /// Created fresh by each Setup and returned by RoundGameplay. Resolving it ends gameplay.
        /// RoundCleanup sets it to null, so the round needs Setup again before replaying.
        /// </summary>
        protected IPromise _onRoundCompletePromise;
        /// <summary>
        /// Incremented once per submit by AddAttemptedAnswer. ResumeGameplay reads it to choose the
        /// resume path.
        /// </summary>
        protected int _numAnswerAttempts;
        
        protected abstract IPromise RoundGameplay();

        /// <summary>
        /// Starts each round with an unresolved promise and zero attempts, then routes the
        /// controller's submit button to this instance's OnSubmitPressed.
        /// </summary>
        public void Setup(IPhonicsAssessmentTool phonicsAssessmentTool, PhonicsAssessmentToolRoundData roundData, 
            string tileMaterialName)
        {
            _phonicsAssessmentTool = phonicsAssessmentTool;
            _roundData = roundData;
            _tileMaterialName = tileMaterialName;
            _onRoundCompletePromise = new Promise();
            _numAnswerAttempts = 0;

            _phonicsAssessmentTool.ElkoninBoxController.SetupSubmitButtonCallback(OnSubmitPressed);
        }
        
        public IPromise Play()
        {
            // The list holds functions rather than promises, so no step starts while the list is
            // being built; PromiseUtilities.Sequence invokes them.
            var sequence = new List<System.Func<IPromise>>();
            sequence.Add(RoundIntro);
            sequence.Add(RoundGameplay);
            sequence.Add(RoundOutro);
            sequence.Add(RoundCleanup);
            return PromiseUtilities.Sequence(sequence);
        }

        protected virtual IPromise RoundIntro()
        {
            return Promise.Resolved();
        }

        protected virtual IPromise RoundOutro()
        {
            // Slider and tile input are locked before the blending playback, so the child cannot
            // move tiles while sounds are played back.
            var elkoninBoxController = _phonicsAssessmentTool.ElkoninBoxController;
            elkoninBoxController.SetSliderInteractivityState(ElkoninBoxController.SliderInteractivityState.NoInteraction);
            elkoninBoxController.ToggleDraggableTilesInteractivity(false);
            elkoninBoxController.ToggleTrayTilesInteractivity(false);
            
            var sequence = new List<System.Func<IPromise>>();
            sequence.Add(SoundBlendingSequence);
            return PromiseUtilities.Sequence(sequence);
        }

        protected virtual void OnSubmitPressed()
        {
            _onRoundCompletePromise.Resolve();
        }

        protected void AddAttemptedAnswer()
        {
            _numAnswerAttempts++;
        }

        /// <summary>
        /// Joins the tray letters and compares the result to the round's Word with a case-sensitive
        /// ordinal ==. For example, tiles "c","a","t" give "cat"; if Word is "cat", the completion
        /// promise resolves. Any other string runs the wafb sequence and then resumes. The sequence
        /// is started but not returned, so callers only see the outcome through
        /// _onRoundCompletePromise.
        /// </summary>
        protected void CheckAnswerCorrectness()
        {
            var completeSequence = new List<System.Func<IPromise>>();

            var word = _roundData.Word;
            var letters = _phonicsAssessmentTool.ElkoninBoxController.GetTileTrayWord();
            var trayWord = "";
            foreach (var letter in letters)
            {
                trayWord += letter;
            }
            
            if (trayWord == word)
            {
                completeSequence.Add(() =>
                {
                    _onRoundCompletePromise.Resolve();
                    return Promise.Resolved();
                });
            }
            else
            {
                completeSequence.Add(PlayWafbSequence);
                completeSequence.Add(ResumeGameplay);
            }

            PromiseUtilities.Sequence(completeSequence);
        }

        /// <summary>
        /// Builds one step per blending rule, then a rewind step if that rule uses the slider and
        /// another rule follows, then a 0.25 s wait. For example, three slider rules give: play,
        /// rewind, wait, play, rewind, wait, play, wait. The last rule gets no rewind.
        /// </summary>
        protected virtual IPromise SoundBlendingSequence()
        {
            var elkoninBoxController = _phonicsAssessmentTool.ElkoninBoxController;

            var soundBlendingSequence = new List<System.Func<IPromise>>();
            
            for (var i = 0; i < _roundData.WordBlendingSequence.Count; i++)
            {
                var ruleIndex = i;
                // rule is declared inside the loop, so each lambda captures its own rule. The i +
                // 1 check is evaluated while the list is built, not when the step runs.
                var rule = _roundData.WordBlendingSequence[ruleIndex];
                
                soundBlendingSequence.Add(() =>
                {
                    return elkoninBoxController.PlayBlendingSequence(rule);
                });
            
                if (rule.UseSlider && i + 1 < _roundData.WordBlendingSequence.Count)
                {
                    soundBlendingSequence.Add(() =>
                    {
                        return elkoninBoxController.RewindSliderForBlendingSequence();
                    });   
                }

                soundBlendingSequence.Add(() => _waitPromiseService.Run(0.25f, null));
            }

            return PromiseUtilities.Sequence(soundBlendingSequence);
        }

        /// <summary>
        /// On a wrong answer, this locks input and reads the tray tiles phoneme by phoneme without
        /// the slider, covering every tray tile. It then triggers the Disappointed animation on all
        /// draggable and tray tiles and waits 2 s. Finally it empties the tray and waits 0.5 s.
        /// </summary>
        protected virtual IPromise PlayWafbSequence()
        {
            var elkoninBoxController = _phonicsAssessmentTool.ElkoninBoxController;
            var tileTray = elkoninBoxController.TrayTiles;
            
            var wafbSequence = new List<System.Func<IPromise>>();
            wafbSequence.Add(() =>
            {
                elkoninBoxController.SetSliderInteractivityState(ElkoninBoxController.
                    SliderInteractivityState.NoInteraction);
                elkoninBoxController.ToggleDraggableTilesInteractivity(false);
                elkoninBoxController.ToggleTrayTilesInteractivity(false);
                
                var wafbRule = new WordBlendingRule();
                wafbRule.WordBlendingStyle = WordBlendingStyle.PhonemeReading;
                // tileTray.Count is read when this step runs, so it reflects the tray at that
                // moment.
                wafbRule.SliderEndIndex = tileTray.Count;
                wafbRule.UseSlider = false;
                return elkoninBoxController.PlayBlendingSequence(wafbRule);
            });
            wafbSequence.Add(() =>
            {
                var wafbIncorrectAnswerSequenceAnimParallel = new List<System.Func<IPromise>>();
                wafbIncorrectAnswerSequenceAnimParallel.Add(() => _waitPromiseService.Run(1.2f, null));
                wafbIncorrectAnswerSequenceAnimParallel.Add(() =>
                {
                    foreach (var tile in elkoninBoxController.DraggableTiles)
                    {
                        tile.View.TileAnimator.SetTrigger(PhonicsAssessmentToolConstants.TileDisappointedAnimTrigger);
                    }
                        
                    foreach (var tile in tileTray)
                    {
                        tile.View.TileAnimator.SetTrigger(PhonicsAssessmentToolConstants.TileDisappointedAnimTrigger);
                    }
                    
                    return Promise.Resolved();
                });
                // This inner sequence is started but not returned, so this outer step waits only
                // on its own 2 s timer.
                PromiseUtilities.Sequence(wafbIncorrectAnswerSequenceAnimParallel);
                
                return _waitPromiseService.Run(2f, null);
            });
            wafbSequence.Add(() =>
            {
                elkoninBoxController.EmptyTray();
                return _waitPromiseService.Run(0.5f, null);
            });

            return PromiseUtilities.Sequence(wafbSequence);
        }

        /// <summary>
        /// AddAttemptedAnswer runs before the check, so the first wrong submit sees 1 and goes to
        /// Wafb1. Every later count, 2, 3 and so on, goes to Wafb2.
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
        /// Clears the submit callback so presses after the round no longer reach this round. It
        /// also stops idle breaks, clears the box data and resets the slider before dropping the
        /// completion promise.
        /// </summary>
        protected virtual IPromise RoundCleanup()
        {
            var elkoninBoxController = _phonicsAssessmentTool.ElkoninBoxController;
            elkoninBoxController.SetupSubmitButtonCallback(null);
            elkoninBoxController.ToggleAllTilesIdleBreakSequences(false);
            elkoninBoxController.ClearElkoninBoxData();
            elkoninBoxController.ResetSliderPosition();
            _onRoundCompletePromise = null;
            
            return Promise.Resolved();
        }
        
        /// <summary>
        /// Both inactivity methods have empty bodies, so the InterruptInactivity calls in subclass
        /// submit handlers change nothing.
        /// </summary>
        public void CheckAndSetInactivityState() { }
        
        public void InterruptInactivity() { }
    }
}
