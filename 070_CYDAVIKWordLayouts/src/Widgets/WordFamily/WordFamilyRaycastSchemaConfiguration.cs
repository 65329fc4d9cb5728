/*
 * Drag-and-drop schema settings for word family tiles: where a drag starts, the tween duration,
 * and the hover, drag and resting scales.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData;

namespace CYDAVIK.WordLayouts.Widgets.WordFamily
{
    public class WordFamilyRaycastSchemaConfiguration : SchemaConfigData
    {
        public bool DragItemsFromInitialPointerPosition;
        public float TweenTime = 0.25f;
        public float HoverScale = 1.15f;
        public float DragScale = 1.25f;
        public float DefaultScale = 1f;
    }
}
