using UnityEngine.Animations;

namespace CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData
{
    /// <summary>
    /// Base type for schema settings; each schema casts it to its own configuration type.
    /// </summary>
    public abstract class SchemaConfigData 
    {
        protected SchemaConfigData(){}
    }

    public class RaycastSchemaConfiguration : SchemaConfigData
    {
        /// <summary>
        /// If true, will drag items from the original position of the pointer, otherwise uses drag offset
        /// </summary>
        public bool DragItemsFromInitialPointerPosition = false;

        /// <summary>
        /// Axes on which this drag schema will not allow dragging.
        /// </summary>
        public Axis ConstrainedAxes = Axis.None;
        
        /// <summary>
        /// Tween time used for tweening drag item positions and scale transitions. Note that animation may take longer than tween time.
        /// </summary>
        public float TweenTime = 0.25f;

        /// <summary>
        /// If true, will lerp the selected drag item to be dragged according to the drag options.
        /// </summary>
        public bool LerpToDragOffset = true;
        
        /// <summary>
        /// The hover scale of the drag item on hover
        /// </summary>
        public float HoverScale = 1.15f;

        /// <summary>
        /// Default scale of the drag item
        /// </summary>
        public float DefaultScale = 1f;
        
        /// <summary>
        /// The hover scale of the drag item on drag
        /// </summary>
        public float DragScale = 1.25f;
        
        /// <summary>
        /// Whether drag items can replace another drag items in a drop zone.
        /// </summary>
        public bool CanReplaceDropItems = true;
    }
}
