/*
 * Concrete drag item that accepts only data of exactly the base DragItemData type.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.Data;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DragItem.DragItemImplementations
{
    public class DefaultDragItem : DragItemBase
    {
        protected override void OnInit()
        {
            DragItemDataCheck<DragItemData>();
        }
    }
}
