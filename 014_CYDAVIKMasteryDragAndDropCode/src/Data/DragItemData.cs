/*
 * Per-item settings: the drop set the item belongs to, which collider kind the drag code toggles,
 * and a default drag offset.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.DragAndDrop.Code.Data
{
    public enum DragDropColliderType
    {
        Collider_3D = 0,
        Collider_2D = 1,
        Collider_UIGraphic = 2
    }

    public class DragItemData
    {
        public int DropSetId = default;
        
        public DragDropColliderType DragDropColliderType = DragDropColliderType.Collider_UIGraphic;
        
        public Vector3 DragOffset = new Vector3(0f, 0f, 0f);
    }
}
