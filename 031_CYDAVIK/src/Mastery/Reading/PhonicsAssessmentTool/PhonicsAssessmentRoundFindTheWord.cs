/*
 * The find-the-word round uses the same flow as the base round. Its intro builds the boxes from
 * the round data and lets the draggable tiles move, while gameplay enables idle breaks and the
 * slider without response. Submits count an attempt and check the tray spelling; a wrong answer is
 * followed by restoring slider, draggable and tray interactivity.
 */
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public class PhonicsAssessmentRoundFindTheWord : PhonicsAssessmentRoundBase
    {
        protected override IPromise RoundIntro()
        {
            var elkoninBoxController = _phonicsAssessmentTool.ElkoninBoxController;
            elkoninBoxController.SetupElkoninBoxRound(_roundData, _tileMaterialName);
            // Only the draggable tiles are enabled at the start; tray tiles first become
            // interactive after a wrong answer.
            elkoninBoxController.ToggleDraggableTilesInteractivity(true);
            return base.RoundIntro();
        }

        protected override IPromise RoundGameplay()
        {
            var elkoninBoxController = _phonicsAssessmentTool.ElkoninBoxController;
            elkoninBoxController.ToggleAllTilesIdleBreakSequences(true);
            elkoninBoxController.SetSliderInteractivityState(ElkoninBoxController.
                SliderInteractivityState.DraggableWithoutResponse);

            // Gameplay ends only when a correct check resolves this promise; a wrong submit leaves
            // it pending.
            return _onRoundCompletePromise;
        }

        /// <summary>
        /// The attempt is counted before the check, so ResumeGameplay sees 1 on the first wrong
        /// answer.
        /// </summary>
        protected override void OnSubmitPressed()
        {
            InterruptInactivity();
            
            var elkoninBoxController = _phonicsAssessmentTool.ElkoninBoxController;
            elkoninBoxController.ToggleSubmitButtonInteractivity(false);
            
            AddAttemptedAnswer();
            CheckAnswerCorrectness();
        }

        protected override IPromise ResumeGameplayWafb1()
        {
            var elkoninBoxController = _phonicsAssessmentTool.ElkoninBoxController;
            elkoninBoxController.SetSliderInteractivityState(ElkoninBoxController.
                SliderInteractivityState.DraggableWithoutResponse);
            elkoninBoxController.ToggleDraggableTilesInteractivity(true);
            elkoninBoxController.ToggleTrayTilesInteractivity(true);
            
            return Promise.Resolved();
        }

        /// <summary>
        /// Any attempt after the first reuses the first-attempt resume, so every wrong answer is
        /// handled the same way.
        /// </summary>
        protected override IPromise ResumeGameplayWafb2()
        {
            return ResumeGameplayWafb1();
        }
    }
}
