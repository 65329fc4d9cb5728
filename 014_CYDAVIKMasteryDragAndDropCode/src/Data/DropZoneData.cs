/*
 * Drop zone settings: its drop set id and its collider kind.
 */
namespace CYDAVIK.Mastery.DragAndDrop.Code.Data
{
    public class DropZoneData
    {
        public int DropSetId = default;
        
        public DragDropColliderType DragDropColliderType = DragDropColliderType.Collider_UIGraphic;
    }
}
