/*
 * Wraps a scene object as a draggable item: pointer and drag events from Unity's EventSystem pass
 * through an Interactable gate and go to registered listener delegates, which decide what the drag
 * does. Init must run first. It records the origin parent and offset and stores the data that
 * DropSetId, DragOffset and DragDropColliderType read. Drop zones link themselves through
 * SetCurrentDropZone. Movement goes through MoveTo, TweenTo and TweenScale, and a new drag cancels
 * any running tweens.
 */
using System;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Mastery.DragAndDrop.Code.Exceptions;
using CYDAVIK.MasteryUtilities.TransformExtensions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DragItem
{
    public abstract class DragItemBase : 
        MonoBehaviour, 
        IDragItem, 
        IDragHandler, 
        IPointerEnterHandler,
        IPointerExitHandler,
        IBeginDragHandler,
        IEndDragHandler
    {
        /// <summary>
        /// World-space offset from the origin parent, captured in Init; it is a plain subtraction,
        /// so the parent's rotation and scale are ignored.
        /// </summary>
        protected Vector3 _originPosition;
        private Transform _originParent;
        private IDropZone _currentDropZone;
        
        /// <summary>
        /// One multicast delegate per event; each stays null until a listener is registered, hence
        /// the ?.Invoke calls.
        /// </summary>
        private DragItemListener _onBeginDragCallback;
        private DragItemListener _onDragCallback;
        private DragItemListener _onEndDragCallback;
        private DragItemListener _onPointerEnterCallback;
        private DragItemListener _onPointerExitCallback;

        /// <summary>
        /// Latest move and scale tweens, kept so KillActiveTweens can stop them when a drag starts.
        /// </summary>
        private Tweener _currentMoveTweenInstance;
        private Tweener _currentScaleTweenInstance;

        protected DragItemData _dragItemData;
        
        protected abstract void OnInit();

        /// <summary>
        /// Set by OnBeginDrag and cleared by OnEndDrag, so a second begin in between is ignored.
        /// </summary>
        private Boolean _isDragging;
        private String _answerValue;

        public String Name => gameObject.name;
        public Boolean Interactable { get; set; }
        public Transform Transform => transform;
        public Vector3 OriginLocalOffset => _originPosition;
        public Vector3 DragOffset => _dragItemData.DragOffset;
        public Transform OriginParent => _originParent;
        public IDropZone CurrentDropZone => _currentDropZone;
        public void SetCurrentDropZone(IDropZone dropZone)
        {
            _currentDropZone = dropZone;
        }

        public Int32 DropSetId => _dragItemData.DropSetId;
        public DragDropColliderType DragDropColliderType => _dragItemData.DragDropColliderType;
        public String Value => _answerValue;

        /// <summary>
        /// Captures the origin before anything moves the item. Example: an item at world (5,3,0)
        /// under a parent at (2,1,0) stores (3,2,0); with no parent the world position itself is
        /// stored. A null dragItemData becomes a default DragItemData. OnInit runs last so
        /// subclasses see the final data.
        /// </summary>
        public void Init(DragItemData dragItemData, String answer)
        {
            _answerValue = answer;
            
            var thisTransform = transform;
            _originParent = thisTransform.parent;
            _originPosition = thisTransform.position - (_originParent != null ? _originParent.position : Vector3.zero);

            if (dragItemData == null)
            {
                _dragItemData = new DragItemData();
            }
            else
            {
                _dragItemData = dragItemData;
            }
            
            OnInit();
        }
        
        /// <summary>
        /// The type must match exactly: a subclass of TDragItemData fails the GetType comparison
        /// and throws the mismatch exception.
        /// </summary>
        protected void DragItemDataCheck<TDragItemData>() where TDragItemData : DragItemData
        {
            if (_dragItemData == null)
            {
                throw new NullDragItemDataException();
            }

            if (_dragItemData.GetType() != typeof(TDragItemData))
            {
                throw new DragItemDataTypeMismatchException(GetType(), _dragItemData.GetType(), typeof(TDragItemData));
            }
        }
        
        /// <summary>
        /// Layers are copied from the new parent to this object and its children before
        /// reparenting. With a null parent the layers stay as they are and the item moves to the
        /// scene root.
        /// </summary>
        public void ParentTo(Transform newParentTransform)
        {
            if (newParentTransform != null)
            {
                transform.SetLayersRecursively(newParentTransform.gameObject.layer);
            }
            
            transform.SetParent(newParentTransform);
        }

        public void MoveTo(Vector3 worldPosition)
        {
            transform.position = worldPosition;
        }
        
        public void TweenTo(float durationSeconds, Transform target, Action onComplete = null)
        {
            TweenTo(durationSeconds, target, Vector3.zero, onComplete);
        }

        /// <summary>
        /// The destination is sampled once from target.position plus offset, so a target that moves
        /// during the tween is not followed. A negative duration is clamped to zero, and a null
        /// target throws instead of tweening.
        /// </summary>
        public void TweenTo(float durationSeconds, Transform target, Vector3 offset, Action onComplete = null)
        {
            if (target != null)
            {
                durationSeconds = Mathf.Max(durationSeconds, 0f);

                _currentMoveTweenInstance = transform.DOMove(target.position + offset, durationSeconds);
                if (onComplete != null)
                {
                    _currentMoveTweenInstance.onComplete += () => onComplete();
                }
            }
            else
            {
                throw new DragAndDropNullTweenTargetException(name);
            }
        }

        /// <summary>
        /// Scales uniformly on all three axes to newScale; unlike TweenTo, the duration is passed
        /// through unclamped.
        /// </summary>
        public void TweenScale(float durationSeconds, float newScale, Action onComplete = null)
        {
            _currentScaleTweenInstance = transform.DOScale(newScale, durationSeconds);
            if (onComplete != null)
            {
                _currentScaleTweenInstance.onComplete += () => onComplete();
            }
        }
        
        /// <summary>
        /// Removing before adding keeps each callback registered at most once, so registering it
        /// again does not make it fire twice. Removing a callback that was never added does
        /// nothing.
        /// </summary>
        public void RegisterOnDragBeginCallback(DragItemListener callback)
        {
            _onBeginDragCallback -= callback;
            _onBeginDragCallback += callback;
        }

        public void RegisterOnDragCallback(DragItemListener callback)
        {
            _onDragCallback -= callback;
            _onDragCallback += callback;
        }

        public void RegisterOnDragEndCallback(DragItemListener callback)
        {
            _onEndDragCallback -= callback;
            _onEndDragCallback += callback;
        }

        public void RegisterOnPointerEnterCallback(DragItemListener callback)
        {
            _onPointerEnterCallback -= callback;
            _onPointerEnterCallback += callback;
        }

        public void RegisterOnPointerExitCallback(DragItemListener callback)
        {
            _onPointerExitCallback -= callback;
            _onPointerExitCallback += callback;
        }
        
        public void UnregisterOnDragBeginCallback(DragItemListener callback)
        {
            _onBeginDragCallback -= callback;
        }

        public void UnregisterOnDragCallback(DragItemListener callback)
        {
            _onDragCallback -= callback;
        }

        public void UnregisterOnDragEndCallback(DragItemListener callback)
        {
            _onEndDragCallback -= callback;
        }

        public void UnregisterOnPointerEnterCallback(DragItemListener callback)
        {
            _onPointerEnterCallback -= callback;
        }

        public void UnregisterOnPointerExitCallback(DragItemListener callback)
        {
            _onPointerExitCallback -= callback;
        }

        /// <summary>
        /// While Interactable is false, drag and pointer events are dropped without reaching
        /// listeners.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (Interactable)
            {
                _onDragCallback?.Invoke(this, eventData);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (Interactable)
            {
                _onPointerEnterCallback?.Invoke(this, eventData);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (Interactable)
            {
                _onPointerExitCallback?.Invoke(this, eventData);
            }
        }

        private void KillActiveTweens()
        {
            _currentMoveTweenInstance?.Kill();
            _currentMoveTweenInstance = null;
            
            _currentScaleTweenInstance?.Kill();
            _currentScaleTweenInstance = null;
        }

        /// <summary>
        /// Running move and scale tweens are killed first so an animation in flight cannot fight
        /// the drag. The flag is set after the listeners run, and a second begin while dragging is
        /// ignored.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (Interactable)
            {
                if (!_isDragging)
                {
                    KillActiveTweens();

                    _onBeginDragCallback?.Invoke(this, eventData);
                    _isDragging = true;
                }
            }
        }

        /// <summary>
        /// The dragging flag clears even when Interactable is false, so an item disabled mid-drag
        /// can start a new drag once re-enabled; only the end listeners are gated.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (Interactable)
            {
                _onEndDragCallback?.Invoke(this, eventData);
            }

            _isDragging = false;
        }

    }
}
