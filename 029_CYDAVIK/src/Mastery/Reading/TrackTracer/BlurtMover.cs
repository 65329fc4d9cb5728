/*
 * Lets the player drag a brush object along the current letter stroke, and takes over the stroke
 * after repeated wrong moves. EventSystem callbacks only record a pending drag in _draggingData;
 * Update then checks the drag threshold, pulls the object toward the pointer along the active
 * stroke collider, and compares the distance to the next path point with the previous frame.
 * Moving away from that point cancels the drag and counts an invalid attempt. The third and each
 * later invalid attempt autofills the stroke with a DOTween path. A PaintCanvas and a
 * CurrentPointerPainter with at least one path point must exist before a drag reaches Update.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions;
using CYDAVIK.Mastery.Reading.TrackTracer.GameWorld;

namespace CYDAVIK.Mastery.Reading.TrackTracer
{
    internal class BlurtMover : MonoBehaviour, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
    {
        /// <summary>
        /// One-shot switch read by OnPointerDown: a tap while it is true completes the trace and
        /// sets it back to false.
        /// </summary>
        public bool AllowTapping = false;

        /// <summary>
        /// Measured in screen pixels between the touch start and the current pointer; 0 makes
        /// OnBeginDrag start dragging at once.
        /// </summary>
        float _dragThreshold = 35f;

        [SerializeField]
        float _followLerp = 1f;

        private float _arrowTraceTimer;

        public PointerPainter CurrentPointerPainter;

        /// <summary>
        /// Turning dragging off in the middle of a drag goes through CancelDrag, so the animator,
        /// particles and pointer event data are reset right away rather than on the next Update.
        /// </summary>
        public bool AllowDragging
        {
            get
            {
                return _allowDragging;
            }
            set
            {
                _allowDragging = value;

                if (!_allowDragging && _isDragging)
                {
                    CancelDrag();
                }
            }
        }
        public bool IsDragging
        {
            get
            {
                return _isDragging;
            }
        }

        Vector2 _touchStartPosition = Vector2.zero; // The Touch Pos where The Blurt dragging started
        Vector2 _pullOffsetFromCenter = Vector2.zero; // The offset from the center of the blurt to the start of Touch

        Vector3 _dragOffset = Vector3.zero;
        Vector3 _dragStartPos = Vector3.zero;

        public Vector2 PullOffsetFromCenter
        {
            get
            {
                return _pullOffsetFromCenter;
            }
        }

        public Vector3 DragOffset
        {
            get { return _dragOffset; }
            set { _dragOffset = value; }
        }

        public float DragThreshold
        {
            get
            {
                return _dragThreshold;
            }

            set
            {
                _dragThreshold = value;
            }
        }

        public Camera Camera
        {
            get
            {
                return _camera;
            }

            set
            {
                _camera = value;
            }
        }

        /// <summary>
        /// -1 is a sentinel meaning "not seeded"; the first dragging frame in Update replaces it
        /// with a real distance, and ResetDistanceData restores it.
        /// </summary>
        float _lastFrameDistance = -1f;
        float _lastFrameDistanceForTrail = -1f;
        public delegate void MasteryIteractableDelegate(BlurtMover interactable, PointerEventData eventData);
        public MasteryIteractableDelegate OnTouchExitEvent;
        public MasteryIteractableDelegate OnBeginDragEvent;
        public MasteryIteractableDelegate OnDragEvent;
        public MasteryIteractableDelegate OnDragPosUpdateEvent;
        public delegate void MasteryIteractableDroppedDelegate(BlurtMover interactable, PointerEventData eventData);
        public MasteryIteractableDroppedDelegate OnEndDragEvent;

        [SerializeField]
        public Animator BlurtBrushAnimator;

        [Header("Dragging")]
        [SerializeField]
        private bool _allowDragging;
        [SerializeField]
        private bool _centerOnDrag; //whether it centers on the drag
        [SerializeField]
        private bool _canCollectMidDrag;//wether can start a drag on a blurt already being dragged
        [SerializeField]
        private Camera _camera;
        [SerializeField]
        private ParticleSystem _traceParticles;
        private PaintCanvas _paintCanvas;
        private readonly List<Vector3> _pathPointsVectors = new List<Vector3>();

        [Inject]
        IGameAudioService _gameAudioService;
        [Inject]
        ILearningAnalyticsService _learningAnalyticsService;

        /// <summary>
        /// Mirrors _allowDragging; every drag gate in this class reads this rather than the
        /// property setter.
        /// </summary>
        private bool _canDrag
        {
            get
            {
                return _allowDragging;
            }
        }
        [Inject]
        IGameCoroutineService _coroutineService;
        private bool _waitingToBreakThreshold = false;
        private bool _isDragging = false;
        private float _dragTime = 0f;

        /// <summary>
        /// Latest pointer data from OnBeginDrag/OnDrag; Update only runs drag logic while this is
        /// non-null, and CancelDrag/OnEndDrag clear it.
        /// </summary>
        private PointerEventData _draggingData;

        [HideInInspector]
        public bool AutofillingStroke = false;
        private TraceTracker _lastGoodTraceTracker;

        public Vector3 _lastGoodPosition;

        /// <summary>
        /// Returns the point on the given collider closest to a probe placed partway from this
        /// object toward the point. With Time.deltaTime 0.0167 (60 fps) the lerp factor is about
        /// 0.167, so the probe sits roughly a sixth of the way toward the pointer. pointA of
        /// ColliderDistance2D is the point on the calling collider.
        /// </summary>
        public Vector2 DistanceFrom(Collider2D collider, Vector2 point)
        {
            if (_distanceCollider == null)
            {
                // One zero-radius probe collider is created lazily and shared by every BlurtMover
                // through the static field.
                _distanceCollider = new GameObject("DistanceCollider").AddComponent<CircleCollider2D>();
                _distanceCollider.radius = 0f;
            }

            _distanceCollider.enabled = false;
            _distanceCollider.transform.position = Vector3.Lerp(this.transform.position, point, Time.deltaTime * 10f);
            _distanceCollider.enabled = true;
            ColliderDistance2D distanceObj = collider.Distance(_distanceCollider);
            return distanceObj.pointA;
        }

        private static CircleCollider2D _distanceCollider;
        IAnimatedTextureController _animatedTextureController;

        Tween _followTween;

        [HideInInspector]
        public int InvalidAttempts = 0;

        public int TotalAttempts = 0;

        public TraceTracker pathPointer;

        /// <summary>
        /// Replaces the PaintCanvas reference with whichever one FindObjectOfType returns;
        /// SetupReferences can override it later. The threshold is reset to 35, so DragThreshold
        /// values only last if set after Awake.
        /// </summary>
        void Awake()
        {
            _paintCanvas = FindObjectOfType<PaintCanvas>();

            _dragThreshold = 35f;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        
        /// <summary>
        /// Only the first tap after AllowTapping is set counts. It hides the canvas's helping hand
        /// and reports the trace as complete without any dragging.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (AllowTapping == false)
            {
                return;
            }

            AllowTapping = false;

            _paintCanvas._helpingHandRef.gameObject.SetActive(false);
            _paintCanvas.OnTraceComplete(true);
        }

        public void SetupReferences(PaintCanvas canvas)
        {
            _paintCanvas = canvas;
        }

        public void SetAnimatedTextureController(IAnimatedTextureController animatedTextureController)
        {
            _animatedTextureController = animatedTextureController;

            _animatedTextureController.Run();
        }


        /// <summary>
        /// Claims a drag that no other object owns, but only once the pointer has actually moved.
        /// It then routes through OnBeginDrag so the threshold rules still apply.
        /// </summary>
        private void TryToCollectObjectMidDrag(PointerEventData data)
        {
            if (_canCollectMidDrag && _canDrag)
            {
                if (data.pointerDrag == null)
                {
                    if (data.delta.magnitude > 0f)
                    {
                        data.pointerDrag = gameObject;
                        data.dragging = true;
                        OnBeginDrag(data);
                    }
                }
            }
        }

        /// <summary>
        /// Always logs the drag start, even when dragging is off. It then either starts at once
        /// (threshold 0) or stores the touch start and waits for Update to see the pointer pass the
        /// threshold. Events already owned by another object are ignored.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            _learningAnalyticsService.LogDragBegin(Input.mousePosition, "blurt", _canDrag);

            _dragStartPos = Input.mousePosition;

            if (_canDrag)
            {
                if (!IsDragging)
                {
                    if (eventData.pointerDrag == null || eventData.pointerDrag == this.gameObject)
                    {
                        if(_dragThreshold == 0f)
                        {
                            OnPassedThresholdAndBeganDragging(eventData);

                            return;
                        }
                        _touchStartPosition = eventData.position;
                        _draggingData = eventData;
                        _waitingToBreakThreshold = true;
                    }
                }
            }
            else
            {
                // Clearing pointerDrag and dragging tells the EventSystem this object did not
                // accept the drag, so OnDrag/OnEndDrag are not delivered for it.
                eventData.pointerDrag = null;
                eventData.dragging = false;
            }
        }

        /// <summary>
        /// Enters the real dragging state. It resets the drag timer and path-distance tracking
        /// inputs, starts the brush animation and particles, and opens a new trail on the canvas's
        /// own mover's painter.
        /// </summary>
        private void OnPassedThresholdAndBeganDragging(PointerEventData eventData)
        {
            if (_canDrag)
            {
                _waitingToBreakThreshold = false;
                _isDragging = true;
                _dragTime = 0f;

                _touchStartPosition = eventData.position;
                _pullOffsetFromCenter = Vector2.zero;

                eventData.pointerDrag = gameObject;

                _draggingData = eventData;

                // Both triggers are reset first, so a DragStop left pending from an earlier cancel
                // cannot fire right after DragStart.
                BlurtBrushAnimator.ResetTrigger("DragStop");
                BlurtBrushAnimator.ResetTrigger("DragStart");
                BlurtBrushAnimator.SetTrigger("DragStart");

                _traceParticles.Play();

                _paintCanvas._blurtMover.CurrentPointerPainter.InitializeNewTrail();

                if (!_centerOnDrag)
                {
                    // Offset in screen pixels from touch to object centre: object at (500,300),
                    // touch at (480,310) gives (20,-10). With _centerOnDrag it stays zero.
                    Vector2 touchPosInPixels = this._camera.WorldToScreenPoint(transform.position);
                    _pullOffsetFromCenter = touchPosInPixels - _touchStartPosition;
                }

                if (OnBeginDragEvent != null)
                {
                    OnBeginDragEvent.Invoke(this, eventData);
                }
            }
        }

        /// <summary>
        /// Only caches the newest pointer data; all movement happens in Update, which reads
        /// _draggingData.position.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            _draggingData = eventData;

            if (OnDragEvent != null)
            {
                OnDragEvent.Invoke(this, eventData);
            }
        }

        /// <summary>
        /// Logs a drag-end event with the duration in milliseconds (1.25 s of _dragTime gives
        /// 1250). Animator, particles and OnEndDragEvent are only touched if the threshold was
        /// passed. A drag that ended while still waiting keeps its _draggingData.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            _waitingToBreakThreshold = false;

            DragEndInteractionEvent event1 = new DragEndInteractionEvent(Input.mousePosition, _dragStartPos,"blurt", (long)(_dragTime * 1000f));
            event1.SetDestinationObjectName("stroke_end");
            _learningAnalyticsService.AddAnalyticsEvent(event1);

            if (_isDragging)
            {
                BlurtBrushAnimator.SetTrigger("DragStop");
                _isDragging = false;

                _traceParticles.Stop();

                if (OnEndDragEvent != null)
                {
                    OnEndDragEvent.Invoke(this, _draggingData);
                }
                
                _draggingData = null;
            }
        }

        /// <summary>
        /// Stops the drag without raising OnEndDragEvent or logging analytics. Clearing pointerDrag
        /// on the event data stops the EventSystem from sending further drag events to this object.
        /// </summary>
        public void CancelDrag()
        {
            BlurtBrushAnimator.SetTrigger("DragStop");
            _isDragging = false;
            _traceParticles.Stop();

            if (_draggingData != null)
            {
                _draggingData.dragging = false;
                _draggingData.selectedObject = null;
                _draggingData.pointerDrag = null;
                _draggingData = null;
            }
        }

        /// <summary>
        /// Only the per-point distance is reset; the next dragging frame re-seeds it from the
        /// current path point.
        /// </summary>
        public void ResetDistanceData()
        {
            _lastFrameDistance = -1f;
        }

        /// <summary>
        /// Pauses all behaviour while the canvas overrides with a tween or its intro has not
        /// finished. Otherwise it runs the idle arrow hint timer and then the drag state machine
        /// driven by _draggingData and the left mouse button.
        /// </summary>
        void Update()
        {

            if (_paintCanvas.TweenOverride == true)
            {
                return;
            }
            if (_paintCanvas._introFinished == false)
            {
                return;
            }

            if (_canDrag)
            {
                if (this.gameObject.activeSelf && !_paintCanvas.ArrowIsTracing)
                {
                    // After more than 4 seconds with dragging allowed and no arrow running, the
                    // canvas arrow hint is started; active dragging keeps resetting this timer.
                    _arrowTraceTimer += Time.deltaTime;

                    if (_arrowTraceTimer > 4f)
                    {
                        _arrowTraceTimer = 0f;
                        _paintCanvas.BeginArrowTrace();
                    }

                }
            }

            if (_draggingData != null)
            {

                if (_canDrag)
                {
                    if (Input.GetMouseButton(0))
                    {

                        if (_isDragging)
                        {
                            _dragTime += Time.deltaTime;
                            _arrowTraceTimer = 0f;
                            _paintCanvas.ResetArrowTrace();

                            if(_lastFrameDistance == -1f)
                            {
                                // Seeds the baseline with the distance to the second path point
                                // when there is one, otherwise the first. This indexes [0]
                                // directly, so the painter must already hold a point.
                                _lastFrameDistance = Vector3.Distance(transform.position, CurrentPointerPainter.CurrentPathPoints.Count > 1 ? CurrentPointerPainter.CurrentPathPoints[1].transform.position : CurrentPointerPainter.CurrentPathPoints[0].transform.position);
                                _lastFrameDistanceForTrail = _lastFrameDistance;
                            }

                            if(CurrentPointerPainter.CurrentPathPoints.Count > 0)
                            {
                                pathPointer = CurrentPointerPainter.CurrentPathPoints.Count > 1 ? CurrentPointerPainter.CurrentPathPoints[1] : CurrentPointerPainter.CurrentPathPoints[0];
                            }

                            Vector3 position = new Vector3(_draggingData.position.x, _draggingData.position.y, 0f);

                            // The pointer's screen position is turned into world space using this
                            // object's z as depth. It is then replaced by the closest point on the
                            // collider of the stroke selected by StrokeCounter, so the brush
                            // cannot leave the stroke.
                            position = _camera.ScreenToWorldPoint(new Vector3(position.x, position.y, transform.position.z));

                            position = DistanceFrom(CurrentPointerPainter._strokeColliders[_paintCanvas.StrokeCounter], position);
                            position.z = transform.position.z;

                            // The brush moves 75% of the remaining way each frame: from x=0 toward
                            // a target at x=8 it lands on 6.
                            Vector3 tempPos = Vector3.Lerp(transform.position, position, .75f);

                            float distance = Vector2.Distance(this.transform.position, pathPointer.transform.position);
                            float distanceTwo = Vector2.Distance(position, pathPointer.transform.position);

                            // If the candidate position would be farther from the path point than
                            // last frame, the trail stops following. It starts following again
                            // once the brush is more than 30 units from the last recorded bad
                            // position.
                            if (distanceTwo > _lastFrameDistance)
                            {
                                _lastFrameDistanceForTrail = distanceTwo;

                                CurrentPointerPainter.ShouldFollow = false;
                            }
                            else
                            {
                                if(Vector2.Distance(this.transform.position, _lastGoodPosition) > 30f)
                                {
                                    CurrentPointerPainter.ShouldFollow = true;
                                }
                            }

                            // When the painter advances to a new path point, the baseline is
                            // rebased to the current distance so the new point is not judged
                            // against the old one.
                            if (_lastGoodTraceTracker != pathPointer)
                            {
                                _lastFrameDistance = distance;
                                _lastGoodTraceTracker = pathPointer;
                            }

                            // Strict comparison: last 2.0 and now 2.3 is invalid, while an equal
                            // distance passes. The check uses the object's current position, i.e.
                            // the move applied on the previous frame.
                            if (distance > _lastFrameDistance)
                            {
                                Debug.Log("INVALID Path Point is " + pathPointer + "distance check is " + distance + " LastFrame Distance: " + _lastFrameDistance);

                                _lastGoodPosition = transform.position;
                                CancelDrag();
                                _lastFrameDistance = distance;
                                HandleInvalidAttempt();
                            }
                            else
                            {
                                Debug.Log("Path point is " + pathPointer + "distance is " + distance + " LastFrame Distance: " + _lastFrameDistance);
                                _lastFrameDistance = distance;

                                // A snapped target more than 150 units away skips the move and
                                // also skips OnDragPosUpdateEvent for this frame.
                                if (Vector2.Distance(transform.position, position) > 150f)
                                {
                                    return;
                                }

                                transform.position = tempPos;
                            }

                            // After an invalid attempt CancelDrag has already cleared
                            // _draggingData, so listeners receive null here.
                            if (OnDragPosUpdateEvent != null)
                            {
                                OnDragPosUpdateEvent.Invoke(this, _draggingData);
                            }
                        }
                        else
                        {
                            if (_waitingToBreakThreshold)
                            {
                                // Threshold check in screen pixels: start (100,100) and current
                                // (130,120) give about 36.06, which passes the default 35.
                                if ((_touchStartPosition - _draggingData.position).magnitude >= _dragThreshold)
                                {
                                    _waitingToBreakThreshold = false;
                                    OnPassedThresholdAndBeganDragging(_draggingData);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Releasing the mouse button ends the drag from here as well, since the
                        // pointer state is polled rather than waiting for the EventSystem.
                        if (_isDragging || _waitingToBreakThreshold)
                        {
                            OnEndDrag(_draggingData);
                        }
                    }
                }
                else
                {
                    if (_isDragging || _waitingToBreakThreshold)
                    {
                        OnEndDrag(_draggingData);
                    }
                }
            }
        }


        /// <summary>
        /// Turns off dragging (which cancels any active drag) and tweens the brush through every
        /// current path point and then the star end position. The path points take this object's z;
        /// the star keeps its own. Z position is locked for the 2.5 s Catmull-Rom path.
        /// </summary>
        void AutofillStroke()
        {
            AllowDragging = false;

            _pathPointsVectors.Clear();

            for (int i = 0; i < CurrentPointerPainter.CurrentPathPoints.Count; i++)
            {
                _pathPointsVectors.Add(new Vector3(CurrentPointerPainter.CurrentPathPoints[i].gameObject.transform.position.x, CurrentPointerPainter.CurrentPathPoints[i].gameObject.transform.position.y,gameObject.transform.position.z));
            }

            _pathPointsVectors.Add(CurrentPointerPainter.StarEndPosition.transform.position);

            AutofillingStroke = true;

            CurrentPointerPainter.InitializeNewTrail();

            CurrentPointerPainter.ShouldFollow = true;

            _followTween = transform.DOPath(_pathPointsVectors.ToArray(), 2.5f, PathType.CatmullRom, PathMode.TopDown2D).SetEase(Ease.Linear).SetOptions(AxisConstraint.Z, AxisConstraint.None);
        }

        /// <summary>
        /// Counts a stroke as its invalid attempts, or as one attempt when there were none: 0
        /// invalid adds 1, 3 invalid adds 3.
        /// </summary>
        public void ResetBlurtMoverData()
        {
            AutofillingStroke = false;
            TotalAttempts += InvalidAttempts > 0 ? InvalidAttempts : 1;
            InvalidAttempts = 0;
        }

        /// <summary>
        /// First invalid attempt only plays the error sound. The second also logs the drag-to-star
        /// feedback and plays its narration. Any attempt past the second autofills the stroke.
        /// </summary>
        private void HandleInvalidAttempt()
        {
            InvalidAttempts++;
            _learningAnalyticsService.LogFeedback(InvalidAttempts == 2 ? "WA_DRAG_THE_BLURT_TO_THE_STAR" : "WA_NOT_APPLICABLE", InvalidAttempts);
            _gameAudioService.Play("sfx_invalid_input");
            if (InvalidAttempts == 2)
            {
                _gameAudioService.Play("narr_drag_the_blurt_to_the_star");
            }
            else if(InvalidAttempts > 2)
            {
                AutofillStroke();
            }
        }
    }
}
