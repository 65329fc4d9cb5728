/*
 * The isolate-the-letter round differs from the other two only in its intro. That intro also calls
 * TweenTilesToTrayPositions with both arguments zero and enables tray tiles from the start.
 * Gameplay waits on the base completion promise with idle breaks and the non-responding slider on.
 * Submits disable the button, count an attempt and check the tray word, and both resume paths
 * re-enable slider, draggable and tray tiles.
 */
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public class PhonicsAssessmentRoundIsolateTheLetter : PhonicsAssessmentRoundBase
    {
        protected override IPromise RoundIntro()
        {
            var elkoninBoxController = _phonicsAssessmentTool.ElkoninBoxController;
            elkoninBoxController.SetupElkoninBoxRound(_roundData, _tileMaterialName);
            // This runs after SetupElkoninBoxRound, because the tiles it moves are the ones that
            // call creates.
            elkoninBoxController.TweenTilesToTrayPositions(0f, 0f);
            elkoninBoxController.ToggleDraggableTilesInteractivity(true);
            // Unlike the other rounds, tray tiles are interactive from the intro onward.
            elkoninBoxController.ToggleTrayTilesInteractivity(true);
            return base.RoundIntro();
        }

        protected override IPromise RoundGameplay()
        {
            var elkoninBoxController = _phonicsAssessmentTool.ElkoninBoxController;
            elkoninBoxController.ToggleAllTilesIdleBreakSequences(true);
            elkoninBoxController.SetSliderInteractivityState(ElkoninBoxController.
                SliderInteractivityState.DraggableWithoutResponse);
            
            // Resolved only by a correct answer in CheckAnswerCorrectness.
            return _onRoundCompletePromise;
        }

        protected override void OnSubmitPressed()
        {
            InterruptInactivity();
            
            var elkoninBoxController = _phonicsAssessmentTool.ElkoninBoxController;
            elkoninBoxController.ToggleSubmitButtonInteractivity(false);
            
            AddAttemptedAnswer();
            // The submit button was disabled just above, so this check cannot be started again by
            // a repeated press.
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

        protected override IPromise ResumeGameplayWafb2()
        {
            // Later wrong answers repeat the first-attempt resume.
            return ResumeGameplayWafb1();
        }
    }
}
