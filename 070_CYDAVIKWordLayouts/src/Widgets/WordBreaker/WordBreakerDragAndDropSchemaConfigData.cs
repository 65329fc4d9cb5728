/*
 * Carries word-breaker drag-and-drop settings: whether a drag starts from the initial pointer
 * position, a tween time, and hover, drag and default scale factors.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData;

namespace CYDAVIK.WordLayouts.Widgets.WordBreaker
{
    public class WordBreakerDragAndDropSchemaConfigData : SchemaConfigData
    {
        public bool DragItemsFromInitialPointerPosition;
        public float TweenTime = 0.25f;
        public float HoverScale = 1.15f;
        public float DragScale = 1.25f;
        public float DefaultScale = 1f;
    }
}
