/*
 * Draggable setup data, plus a setter for the frozen drag axes.
 */
namespace CYDAVIK.Mastery.Reading.Ui.Draggables
{
    public interface IDraggableModel
    {
        DraggableModel.SetupData Data { get; }
        void SetFreezeAxes(DraggableAxisFreeze freezeAxes);
    }
}
