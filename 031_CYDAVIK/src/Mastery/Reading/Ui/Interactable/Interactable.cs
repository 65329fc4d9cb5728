/*
 * Turns a GameObject into something that can be tapped, dragged and dropped. Init wraps the object
 * in a draggable controller, routes its pointer events through OnStateUpdate, and registers
 * ManualUpdate with the update service. A drag starts in OnBeginDrag, either at once or, when a
 * threshold is set, later in ManualUpdate once the pointer has moved far enough from where it
 * started. While dragging, ManualUpdate moves the object toward the pointer each frame. When the
 * left button is released or dragging is no longer allowed, OnEndDrag raycasts for the nearest
 * interactable dropzone.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.UpdateLoop;

namespace CYDAVIK.Mastery.Reading.Ui.Interactable
{
    public class Interactable
    {
        public delegate void MasteryIteractableDelegate(Interactable interactable, DraggableEventArgs eventData);
        public delegate void MasteryIteractableDroppedDelegate(Interactable interactable, DraggableEventArgs eventData, InteractableDropzone dropzone);

        /// <summary>
        /// These callbacks are plain delegate fields, not events, so assigning one with = replaces
        /// other subscribers. Each one is null-checked before it is called.
        /// </summary>
        public MasteryIteractableDelegate OnTouchDownEvent;
        public MasteryIteractableDelegate OnTouchUpEvent;
        public MasteryIteractableDelegate OnTouchEnterEvent;
        public MasteryIteractableDelegate OnTouchExitEvent;
        public MasteryIteractableDelegate OnTapEvent;
        public MasteryIteractableDelegate OnBeginDragEvent;
        public MasteryIteractableDelegate OnDragEvent;
        public MasteryIteractableDelegate OnAfterCalculateDragEvent;
        /// <summary>
        /// Receives the last stored drag data and the nearest interactable dropzone under the
        /// pointer, or null if no dropzone was hit.
        /// </summary>
        public MasteryIteractableDroppedDelegate OnEndDragEvent;
        public bool AllowDragging
        {
            get => _allowDragging;
            set
            {
                _allowDragging = value;
                // Turning dragging off mid-drag cancels the drag at once. This clears the
                // pointer's drag state without raising OnEndDragEvent.
                if (!_allowDragging && _isDragging)
                    CancelDrag();
            }
        } 
        public bool IsDragging => _isDragging;
        public Vector3 DragOffset
        {
            get => _dragOffset;
            set => _dragOffset = value;
        }
        /// <summary>
        /// The screen distance, in pixels, that the pointer must move from TouchStartPosition
        /// before a drag begins. A value of zero or less starts dragging on the first accepted
        /// Begin event.
        /// </summary>
        public float DragThreshold
        {
            get => _dragThreshold;
            set => _dragThreshold = value;
        }
        /// <summary>
        /// Each frame the object covers FollowLerp * deltaTime of the remaining distance, with Lerp
        /// capping that fraction at 1. For example, 25 at 60 fps covers about 42% per frame. A
        /// value of zero or less snaps the object straight to the pointer.
        /// </summary>
        public float FollowLerp
        {
            get => _followLerp;
            set => _followLerp = value;
        }
        /// <summary>
        /// This is overwritten with the object's current z whenever a drag begins. While dragging,
        /// the object's z is held at this value plus DragOffset.z.
        /// </summary>
        public float DraggingZ
        {
            get => _draggingZ;
            set => _draggingZ = value;
        }
        /// <summary>
        /// When this is false, the screen gap between the object and the grab point is kept in
        /// _pullOffset, so the object does not jump to sit centered under the pointer.
        /// </summary>
        public bool ShouldCenterOnDrag
        {
            get => _centerOnDrag;
            set => _centerOnDrag = value;
        }
        /// <summary>
        /// Lets the pointer pick this object up by sliding onto it while the left button is held
        /// and no other object owns the drag.
        /// </summary>
        public bool CanCollectMidDrag
        {
            get => _canCollectMidDrag;
            set => _canCollectMidDrag = value;
        }
        public bool IsInteractable
        {
            get => _isInteractable;
            set => _isInteractable = value;
        }
        public Vector2 TouchStartPosition => _touchStartPosition;
        /// <summary>
        /// This is the start position minus the current position; only its magnitude is used. It
        /// reads _draggingData, so it is only valid while drag data is stored.
        /// </summary>
        public Vector2 DeltaFromStart => _touchStartPosition - _draggingData.PointerEventData.position;
        public GameObject GameObject => _gameObject;
        private bool _canDrag => _allowDragging && IsInteractable;
        private bool _allowDragging;
        private bool _centerOnDrag;
        private bool _canCollectMidDrag;
        private float _dragThreshold;
        private float _draggingZ;
        /// <summary>
        /// True from an accepted Begin under a positive threshold until the pointer moves far
        /// enough or the press ends.
        /// </summary>
        private bool _waitingToBreakThreshold;
        private bool _isDragging;
        private bool _isInteractable = true;
        private float _dragTime;
        private float _followLerp = 25f;
        private Vector2 _touchStartPosition = Vector2.zero;
        private Vector2 _pullOffset = Vector2.zero;
        private Vector3 _dragOffset = Vector3.zero;
        private DraggableEventArgs _draggingData;
        private GameObject _gameObject;
        private Camera _camera;
        /// <summary>
        /// Set on touch down, and cleared by exit, drag start or a tap firing. A tap is therefore
        /// only reported when the press is released without leaving the object or dragging it.
        /// </summary>
        private bool _canBeTap;

        [Inject]
        private IDraggableFactory _draggableFactory;
        [Inject]
        private IUpdateService _updateService;

        /// <summary>
        /// Must run once after injection, since it uses both injected services. If no camera is
        /// given, it falls back to Camera.main.
        /// </summary>
        public void Init(GameObject gameObject, Camera draggingCamera = null)
        {
            _gameObject = gameObject;
            var draggable = _draggableFactory.CreateDefault(_gameObject);
            draggable.Dragged += OnStateUpdate;

            _updateService.AddUpdateCallback(UpdateType.Normal, ManualUpdate);

            _camera = draggingCamera;
            if (_camera == null)
                _camera = Camera.main;
        }
        /// <summary>
        /// Dispatches on DragType. Alias names share values with these cases, so every defined
        /// event type reaches one of them; any other value throws.
        /// </summary>
        protected virtual void OnStateUpdate(object sender, DraggableEventArgs args)
        {
            switch (args.DragType)
            {
                case DraggableEventArgs.EventType.Down:
                    _canBeTap = true;
                    OnTouchDown(args);
                    break;
                case DraggableEventArgs.EventType.Begin:
                    OnBeginDrag(args);
                    break;
                case DraggableEventArgs.EventType.Drag:
                    OnDragging(args);
                    break;
                case DraggableEventArgs.EventType.Up:
                    OnTouchUp(args);
                    break;
                case DraggableEventArgs.EventType.End:
                    OnEndDrag(args);
                    break;
                case DraggableEventArgs.EventType.Enter:
                    OnTouchEnter(args);
                    break;
                case DraggableEventArgs.EventType.Exit:
                    OnTouchExit(args);
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }
        public void OnTouchDown(DraggableEventArgs eventData)
        {
            _canBeTap = true;
            if (OnTouchDownEvent != null)
                OnTouchDownEvent.Invoke(this, eventData);
        }
        public void OnTouchUp(DraggableEventArgs eventData)
        {
            if (OnTouchUpEvent != null)
                OnTouchUpEvent.Invoke(this, eventData);
            
            // A release counts as a tap only if nothing cleared _canBeTap since the press. It is
            // cleared here so one press yields at most one tap.
            if (_canBeTap)
            {
                _canBeTap = false;

                if (OnTapEvent != null)
                    OnTapEvent.Invoke(this, eventData);
            }
        }
        public void OnTouchEnter(DraggableEventArgs eventData)
        {
            // The pickup check runs before the enter callback, so a mid-drag pickup has already
            // begun by the time listeners hear about the enter.
            TryToCollectObjectMidDrag(eventData);

            if (OnTouchEnterEvent != null)
                OnTouchEnterEvent.Invoke(this, eventData);
        }
        public void OnTouchExit(DraggableEventArgs eventData)
        {
            _canBeTap = false;
            if (OnTouchExitEvent != null)
                OnTouchExitEvent.Invoke(this, eventData);
        }
        /// <summary>
        /// Hands the current drag to another interactable: it builds a Begin event from the stored
        /// drag data, cancels this drag, and starts the new one. _draggingData must be set, since
        /// it is read first.
        /// </summary>
        public void TransferDragTo(Ui.Interactable.Interactable newInteractable)
        {
            var fakeArgs = new DraggableEventArgs
            {
                DragDelta = _draggingData.DragDelta,
                DragPosition = _draggingData.DragPosition,
                DragType = DraggableEventArgs.EventType.Begin,
                PointerEventData = _draggingData.PointerEventData
            };
            fakeArgs.PointerEventData.pointerDrag = newInteractable._gameObject;
            fakeArgs.PointerEventData.dragging = true;

            // CancelDrag clears pointerDrag on that same shared PointerEventData. The new
            // interactable's OnBeginDrag therefore sees no owner, accepts the drag, and sets
            // pointerDrag to itself.
            CancelDrag();

            // A zero threshold makes the new OnBeginDrag start dragging immediately; the original
            // threshold is restored right after.
            var originalThreshold = newInteractable.DragThreshold;
            newInteractable.DragThreshold = 0f;
            newInteractable.OnBeginDrag(fakeArgs);
            newInteractable.DragThreshold = originalThreshold;
        }
        private void TryToCollectObjectMidDrag(DraggableEventArgs data)
        {
            // Picks the object up only when no other object owns the drag, the pointer is actually
            // moving, and the left button is held. It then claims the pointer and begins a drag as
            // if Unity had sent Begin.
            if (CanCollectMidDrag && _canDrag &&  data.PointerEventData.pointerDrag == null)
            {
                if (data.PointerEventData.delta.magnitude > 0f &&
                    Input.GetMouseButton(0))
                {
                    data.PointerEventData.pointerDrag = _gameObject;
                    data.PointerEventData.dragging = true;

                    OnBeginDrag(data);
                }
            }
        }
        public void OnBeginDrag(DraggableEventArgs eventData)
        {
            // A Begin is accepted only when dragging is allowed, no drag is in progress, and the
            // pointer is either unowned or already owned by this object.
            if (_canDrag && !IsDragging)
            {
                if (eventData.PointerEventData.pointerDrag == null ||
                    eventData.PointerEventData.pointerDrag == _gameObject)
                {
                    // With a threshold of 20, for example, the press position is stored here, and
                    // ManualUpdate starts the drag once the pointer is at least 20 pixels away
                    // from it.
                    if (_dragThreshold <= 0f)
                    {
                        OnPassedThresholdAndBeganDragging(eventData);
                        return;
                    }
                    _touchStartPosition = eventData.PointerEventData.position;
                    _draggingData = eventData;
                    _waitingToBreakThreshold = true;
                }
            }
            else if (!_canDrag)
            {
                // When dragging is not allowed, this clears the pointer's drag owner and dragging
                // flag, which refuses the drag.
                eventData.PointerEventData.pointerDrag = null;
                eventData.PointerEventData.dragging = false;
            }
        }
        private void OnPassedThresholdAndBeganDragging(DraggableEventArgs eventData)
        {
            // This is checked again because ManualUpdate can call this a frame or more later, by
            // which time dragging may have been turned off.
            if (_canDrag)
            {
                _waitingToBreakThreshold = false;
                _isDragging = true;
                _canBeTap = false;
                _dragTime = 0f;
                // Keeps the object's own depth for the whole drag; ManualUpdate forces the
                // computed z back to this value.
                _draggingZ = _gameObject.transform.position.z;
                _pullOffset = Vector2.zero;

                eventData.PointerEventData.pointerDrag = _gameObject;
                _draggingData = eventData;

                if (!ShouldCenterOnDrag)
                {
                    // For example, an object at screen (400, 300) grabbed at (380, 290) gives a
                    // _pullOffset of (20, 10). ManualUpdate adds that offset back to the pointer
                    // position each frame.
                    Vector2 screenDraggingPoint = _camera.WorldToScreenPoint(_gameObject.transform.position);
                    _pullOffset = screenDraggingPoint - eventData.PointerEventData.position;
                }

                if (OnBeginDragEvent != null)
                    OnBeginDragEvent.Invoke(this, eventData);
            }
        }
        public void OnDragging(DraggableEventArgs eventData)
        {
            // This only stores the latest data. The movement itself happens in ManualUpdate, which
            // reads the pointer position from it.
            _draggingData = eventData;

            if (OnDragEvent != null)
                OnDragEvent.Invoke(this, eventData);
        }
        public void OnEndDrag(DraggableEventArgs eventData)
        {
            InteractableDropzone currentDropzone = null;
            _waitingToBreakThreshold = false;

            // Only a drag that passed the threshold reports a drop. A press still waiting on the
            // threshold just stops waiting.
            if (_isDragging)
            {
                _isDragging = false;

                var results = new System.Collections.Generic.List<RaycastResult>();
                EventSystem.current.RaycastAll(eventData.PointerEventData, results);

                // Keeps the interactable dropzone with the smallest raycast distance among all
                // hits under the pointer. Hits without a dropzone component are skipped.
                var minDistance = 1000000000f;
                foreach (var res in results)
                {
                    var dropzone = res.gameObject.GetComponent<InteractableDropzone>();
                    if (dropzone != null && res.distance < minDistance && dropzone != null && dropzone.IsInteractable)
                    {
                        currentDropzone = dropzone;
                        minDistance = res.distance;
                    }
                }

                if (OnEndDragEvent != null)
                    OnEndDragEvent.Invoke(this, _draggingData, currentDropzone);

                _draggingData = null;
            }
        }

        /// <summary>
        /// Stops dragging and releases the pointer without raising OnEndDragEvent. It leaves
        /// _waitingToBreakThreshold as it is, but with no drag data stored, ManualUpdate ignores
        /// it.
        /// </summary>
        public void CancelDrag()
        {
            _isDragging = false;
            if (_draggingData != null)
            {
                _draggingData.PointerEventData.dragging = false;
                _draggingData.PointerEventData.selectedObject = null;
                _draggingData.PointerEventData.pointerDrag = null;
                _draggingData = null;
            }
        }
        /// <summary>
        /// Runs every frame once Init has registered it, and does nothing unless drag data is
        /// stored.
        /// </summary>
        private void ManualUpdate(float time)
        {
            if (_draggingData != null)
            {
                // Polls the left button directly instead of waiting for Unity's End event.
                // Releasing the button or disabling dragging therefore ends the drag on the next
                // frame.
                if (_canDrag && Input.GetMouseButton(0))
                {
                    if (_isDragging)
                    {
                        // update position
                        Vector3 mousePosition = _draggingData.PointerEventData.position;
                        // The object's depth in camera space, so that ScreenToWorldPoint maps the
                        // pointer onto the plane the object already sits on.
                        float distance = _camera.transform.InverseTransformPoint(_gameObject.transform.position).z;
                        // The screen point is the pointer plus _pullOffset plus DragOffset.
                        // DragOffset.z is added to the depth before the conversion.
                        Vector3 draggedPosition =
                            _camera.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, distance) +
                                                       new Vector3(_pullOffset.x, _pullOffset.y, 0) + _dragOffset);

                        // The world z is then replaced with the stored drag depth plus
                        // DragOffset.z.
                        draggedPosition.z = _draggingZ + _dragOffset.z;

                        if (FollowLerp > 0f)
                            _gameObject.transform.position = Vector3.Lerp(_gameObject.transform.position, draggedPosition,
                                FollowLerp * Time.deltaTime);
                        else
                            _gameObject.transform.position = draggedPosition;

                        _dragTime += Time.deltaTime;
                        if (OnAfterCalculateDragEvent != null)
                            OnAfterCalculateDragEvent.Invoke(this, _draggingData);
                    }
                    else if (_waitingToBreakThreshold)
                    {
                        // Compares the stored pointer data's current position with the position
                        // saved at Begin.
                        if (DeltaFromStart.magnitude >= _dragThreshold)
                        {
                            _waitingToBreakThreshold = false;
                            OnPassedThresholdAndBeganDragging(_draggingData);
                        }
                    }
                }
                else if (_isDragging || _waitingToBreakThreshold)
                {
                    // Covers both a real drag and one still waiting on the threshold; OnEndDrag
                    // reports a drop only for a real drag.
                    OnEndDrag(_draggingData);
                }
            }
        }

        public void Dispose()
        {
            // This only unregisters the per-frame callback; the draggable controller made in Init
            // is left as it is.
            _updateService.RemoveUpdateCallback(UpdateType.Normal, ManualUpdate);
        }
    }
}
