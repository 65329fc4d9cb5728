/*
 * Holds the state of one pointer's drag: the item, the drop zone it hovers, its depth from the
 * camera and the pointer's start position. It also owns two helpers attached to the item: a
 * BeginDragReactiveTweener that eases the item toward its target, and a collider enabler picked by
 * the item's collider type. RaycastSchema creates one instance per pointer id when a drag begins.
 * It feeds the instance hover changes and asks it for the item's position on each drag event. On
 * release it checks whether a drop is allowed, then calls Dispose, which removes the tweener
 * component.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.SchemaUtilities;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.WordLayouts.DragAndDropSchemas.Raycast
{
    public class RaycastInstance
    {
        public IDragItem ActiveDragItem { get; private set; }

        public IDropZone HoveredDropZone { get; private set; }

        public float DragItemDepth { get; private set; }

        public int PointerId { get; private set; }

        /// <summary>
        /// Nullable so that Dispose can clear it; once it is null, CheckDragInstanceOnRelease
        /// returns false.
        /// </summary>
        public Vector2? StartingPointerPosition { get; private set; }

        private IDragItemColliderEnabler _dragItemColliderEnabler;

        private BeginDragReactiveTweener _beginDragReactiveTweener;

        private Vector3 _dragOffset;

        public RaycastInstance(int pointerId, IDragItem dragItem, Vector3 dragOffset, Vector3 startingTransformTarget, Vector2 startingPointerPosition, float dragItemDepth, float tweenTime)
        {
            PointerId = pointerId;
            ActiveDragItem = dragItem;
            StartingPointerPosition = startingPointerPosition;
            _dragOffset = dragOffset;
            DragItemDepth = dragItemDepth;

            // The tweener is added to the item's own GameObject and stays there until Dispose
            // destroys it. It starts aimed at the start position plus the offset, so the item
            // eases from where it was grabbed.
            _beginDragReactiveTweener = dragItem.Transform.gameObject.AddComponent<BeginDragReactiveTweener>();
            _beginDragReactiveTweener.Init(tweenTime, startingTransformTarget + dragOffset);

            // UI-graphic items and any collider type not listed here both use the UI-graphic
            // enabler.
            switch (this.ActiveDragItem.DragDropColliderType)
            {
                case DragDropColliderType.Collider_3D:
                    this._dragItemColliderEnabler = new DragItemColliderEnabler3D(dragItem.Transform.gameObject);
                    break;
                case DragDropColliderType.Collider_2D:
                    this._dragItemColliderEnabler = new DragItemColliderEnabler2D(dragItem.Transform.gameObject);
                    break;
                case DragDropColliderType.Collider_UIGraphic:
                default:
                    this._dragItemColliderEnabler = new DragItemColliderEnablerUiGraphic(dragItem.Transform.gameObject);
                    break;
            }
        }

        /// <summary>
        /// The caller passes the pointer's world position. The offset is added here, and the
        /// tweener returns the eased point for this frame rather than the raw target.
        /// </summary>
        public Vector3 CalculateCurrentDragItemPosition(Vector3 expectedDragPosition)
        {
            return this._beginDragReactiveTweener.UpdateTargetPosition(expectedDragPosition + this._dragOffset);
        }

        private void CleanUpBeginDragTweener()
        {
            Object.Destroy(this._beginDragReactiveTweener);
            this._beginDragReactiveTweener = null;
        }

        /// <summary>
        /// A drop needs all four conditions: the released item is the one being dragged, a zone is
        /// hovered, the instance is not disposed, and either replacing is allowed or the zone has
        /// room.
        /// </summary>
        public bool CheckDragInstanceOnRelease(IDragItem dragItem, PointerEventData pointerEventData, bool canReplace)
        {
            return this.ActiveDragItem == dragItem && this.HoveredDropZone != null && this.StartingPointerPosition != null && (canReplace || !this.HoveredDropZone.IsFull);
        }

        public void OnDropZoneHoverStateChanged(IDropZone dropZone)
        {
            this.HoveredDropZone = dropZone;
        }

        public void EnableColliders(bool enable)
        {
            // Null once disposed, e.g. when a drop locks input and the cancel has already restored
            // the colliders.
            this._dragItemColliderEnabler?.EnableColliders(enable);
        }

        /// <summary>
        /// The tweener is the only thing this releases outside the instance. Colliders are not
        /// re-enabled here, so callers must call EnableColliders(true) before Dispose.
        /// </summary>
        public void Dispose()
        {
            ActiveDragItem = null;
            HoveredDropZone = null;
            StartingPointerPosition = null;
            _dragItemColliderEnabler = null;
            if (_beginDragReactiveTweener != null)
            {
                CleanUpBeginDragTweener();
            }
        }
    }
}
