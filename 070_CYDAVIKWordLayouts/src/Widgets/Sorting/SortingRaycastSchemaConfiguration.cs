/*
 * Tuning values for sorting drag input: a flag for dragging from the initial pointer position, and
 * a tween time with default, hover and drag scales.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData;

namespace CYDAVIK.WordLayouts.Widgets.Sorting
{
    public class SortingRaycastSchemaConfiguration : SchemaConfigData
    {
        public bool DragItemsFromInitialPointerPosition;

        public float TweenTime = 0.25f;
        public float HoverScale = 1.15f;
        public float DragScale = 1.25f;
        public float DefaultScale = 1.0f;
    }
}
