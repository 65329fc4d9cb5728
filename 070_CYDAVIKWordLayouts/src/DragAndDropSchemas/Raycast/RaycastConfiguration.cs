/*
 * Settings read by RaycastSchema: tween length, the hover, drag and resting scales, how the grab
 * offset is chosen, offset lerping, and drops onto full zones.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData;

namespace CYDAVIK.WordLayouts.DragAndDropSchemas.Raycast
{
    public class RaycastConfiguration : SchemaConfigData
    {
        public bool DragItemsFromInitialPointerPosition = false;

        public float TweenTime = 0.25f;

        public bool LerpToDragOffset = true;

        public float HoverScale = 1.15f;

        public float DragScale = 1.25f;

        public float DefaultScale = 1f;

        public bool CanReplaceDropItems = true;
    }
}
