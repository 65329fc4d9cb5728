/*
 * The build-a-word round sets up the Elkonin boxes and enables only the draggable tiles in the
 * intro. Gameplay turns on idle breaks and the non-responding slider, then waits for the base
 * completion promise. Each submit disables the submit button, records an attempt and checks the
 * tray word. After a wrong answer, both resume paths re-enable the slider, draggable tiles and
 * tray tiles.
 */
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public class PhonicsAssessmentRoundBuildAWord : PhonicsAssessmentRoundBase
    {
        protected override IPromise RoundIntro()
        {
            var elkoninBoxController = _phonicsAssessmentTool.ElkoninBoxController;
            elkoninBoxController.SetupElkoninBoxRound(_roundData, _tileMaterialName);
            // Tray tiles stay non-interactive here; they become interactive only when gameplay
            // resumes after a wrong answer.
            elkoninBoxController.ToggleDraggableTilesInteractivity(true);
            return base.RoundIntro();
        }

        protected override IPromise RoundGameplay()
        {
            var elkoninBoxController = _phonicsAssessmentTool.ElkoninBoxController;
            elkoninBoxController.ToggleAllTilesIdleBreakSequences(true);
            elkoninBoxController.SetSliderInteractivityState(ElkoninBoxController.
                SliderInteractivityState.DraggableWithoutResponse);

            // This promise resolves only through CheckAnswerCorrectness once the tray spells the
            // word, because this round's submit handler never resolves it directly.
            return _onRoundCompletePromise;
        }

        /// <summary>
        /// The button is disabled first so it cannot start a second check while this one, or its
        /// wafb sequence, runs.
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
        /// Second and later wrong answers restore exactly the same interactivity as the first.
        /// </summary>
        protected override IPromise ResumeGameplayWafb2()
        {
            return ResumeGameplayWafb1();
        }
    }
}
