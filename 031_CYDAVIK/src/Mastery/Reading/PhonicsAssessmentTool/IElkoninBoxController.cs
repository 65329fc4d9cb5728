/*
 * Controller for the Elkonin box in the phonics assessment tool. Initialize binds the tool and the
 * tile setup, SetupElkoninBoxRound loads one round's data and tile material, and
 * ClearElkoninBoxData resets it. Tiles move between the draggable set and the tray through
 * PlaceTile, RemoveTile and EmptyTray, and tray positions come from a spacing. The blending slider
 * plays, rewinds and resets by promise.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using System;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public interface IElkoninBoxController : IController<IElkoninBoxView>
    {
        void Initialize(IPhonicsAssessmentTool phonicsAssessmentTool, TileSetupInfo tileSetupInfo);
        void SetupElkoninBoxRound(PhonicsAssessmentToolRoundData roundData, string tileMaterialName);
        void ClearElkoninBoxData();
        void SetupSubmitButtonCallback(Action action);
        void ToggleSubmitButtonInteractivity(bool active);

        List<ITileController> DraggableTiles { get; }
        void ToggleDraggableTilesInteractivity(bool active);

        List<ITileController> TrayTiles { get; }
        void ToggleTrayTilesInteractivity(bool active);
        List<ITileController> GetCorrectAnswerTiles();
        string[] GetTileTrayWord();
        bool TileWithinTrayDropZone(ITileController tileController);
        bool IsTileInTray(ITileController tileController);
        /// <summary>
        /// Takes a spacing and returns a list of x positions for tray placement.
        /// </summary>
        List<float> CalculateTileTrayXPositions(float spacing);
        /// <summary>
        /// delay defaults to 0, so without it the tween starts at once.
        /// </summary>
        void TweenTilesToTrayPositions(float duration, float delay = 0);
        void PlaceTile(ITileController tileController, DraggableEventArgs args);
        void RemoveTile(ITileController tileController);
        void EmptyTray();
        void ToggleAllTilesIdleBreakSequences(bool active);
        IPromise PlayBlendingSequence(WordBlendingRule rule);
        IPromise RewindSliderForBlendingSequence();
        IPromise ResetSliderPosition();

        /// <summary>
        /// Takes a state enum nested in the ElkoninBoxController class.
        /// </summary>
        void SetSliderInteractivityState(ElkoninBoxController.SliderInteractivityState state);
    }
}
