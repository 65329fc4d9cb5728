/*
 * Handles tile input for the assessment tool: Setup binds the tool and the tile setup, drag and
 * button-down events arrive per tile, and idle break sequence promises are set per tile or
 * cancelled.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public interface ITileInteractionManager
    {
        void Setup(IPhonicsAssessmentTool phonicsAssessmentTool, TileSetupInfo tileSetupInfo);
        void OnDragged(ITileController tileController, DraggableEventArgs args);
        void OnTileButtonDown(ITileController tileController, ClickableEventArgs args);
        void SetTileIdleBreakSequencePromise(ITileController tileController, bool active);
        void CancelTileIdleBreakSequencePromise();
    }
}
